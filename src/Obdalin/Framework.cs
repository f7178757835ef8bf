using System;
using System.Collections;
using System.IO;
using Obdalin.DBAccess;

namespace Obdalin.Framework
{
	/// <summary>
	/// Base of the application classes: holds the call's DbAccess.
	/// </summary>
	public class AppBase
	{
		private DbAccess odb;

		/// <summary>
		/// Makes the DbAccess from the request, as AppProxy does.
		/// </summary>
		public AppBase(ExchData exData)
		{
			UserInfo info = (UserInfo)exData["__loginUser__"];
			odb = DbAccess.CreateDB(info.ConnString, info.DBType);
			odb.InitilizeParam(exData);
			odb.UserInfo = info;
		}

		public AppBase(DbAccess odb)
		{
			this.odb = odb;
		}

		public DbAccess Odb
		{
			get { return odb; }
		}

		/// <summary>
		/// Records the failure in Odb.SendParam.
		/// </summary>
		public void OnAppBaseError(Exception e, string msg)
		{
			odb.OnDBAccessErrorLog(msg, e, "err");
		}
	}

	public class ValidateUtil
	{
		/// <summary>
		/// where and "k1='v1' and k2='v2'" joined by " and "; "" when the lists are empty or differ in count.
		/// </summary>
		public static string SqlAddWhere(string where, string keyList, string valueList)
		{
			if (keyList == null || valueList == null || keyList.Trim() == "")
			{
				return "";
			}
			string[] keys = keyList.Split(',');
			string[] values = valueList.Split(',');
			if (keys.Length != values.Length)
			{
				return "";
			}
			string ret = where == null ? "" : where;
			for (int i = 0; i < keys.Length; i++)
			{
				ret += (ret == "" ? "" : " and ") + keys[i].Trim() + "='" + values[i].Replace("'", "''") + "'";
			}
			return ret;
		}

		/// <summary>
		/// "" for null and DBNull.
		/// </summary>
		public static string ToString(object value)
		{
			return (value == null || value == DBNull.Value) ? "" : value.ToString();
		}
	}

	public class WinFile
	{
		/// <summary>
		/// Appends the line to dir/file, making dir.
		/// </summary>
		public static void LineWrite(string dir, string file, string line)
		{
			Directory.CreateDirectory(dir);
			File.AppendAllText(Path.Combine(dir, file), line + Environment.NewLine);
		}
	}

	public class LoggedError
	{
		/// <summary>
		/// Writes the exception to the server's error output.
		/// </summary>
		public static void EventLog(Exception e)
		{
			Console.Error.WriteLine(DateTime.Now.ToString("s") + " " + e.ToString());
		}
	}

	/// <summary>
	/// The users the server tracks.
	/// </summary>
	public class TrackUser
	{
		private static ArrayList users = new ArrayList();

		public static void RemoveUser(UserInfo user)
		{
			users.Remove(user);
		}
	}
}
