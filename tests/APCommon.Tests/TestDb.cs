/*
 * Supplies the connection string from APCOMMON_DB and builds requests shaped like a client's, with
 * a PostgreSQL, GB-language user under "__loginUser__". Open turns such a request into a ready
 * DbAccess, and Execute and Query open one with an empty user number, run a single statement and
 * close it.
 */
using System;
using System.Data;
using Obdalin.DBAccess;
using Obdalin.Framework;

namespace Obdalin.APCommon.Tests
{
	/// <summary>
	/// The test database that APCOMMON_DB names, and requests built as a client builds them.
	/// </summary>
	public class TestDb
	{
		/// <summary>
		/// Null when APCOMMON_DB is unset.
		/// </summary>
		public static readonly string ConnString = Environment.GetEnvironmentVariable("APCOMMON_DB");

		/// <summary>
		/// values alternate key and value. An odd count throws at values[i + 1].
		/// </summary>
		public static ExchData Request(string userNo, params object[] values)
		{
			UserInfo user = new UserInfo();
			user.ConnString = ConnString;
			user.DBType = TagDBType.PostgreSQL;
			user.UserNo = userNo;
			user.Language = "GB";
			ExchData request = new ExchData();
			request["__loginUser__"] = user;
			for (int i = 0; i < values.Length; i += 2)
			{
				request[(string)values[i]] = values[i + 1];
			}
			return request;
		}

		public static DbAccess Open(string userNo)
		{
			ExchData request = Request(userNo);
			DbAccess db = DbAccess.CreateDB(ConnString, TagDBType.PostgreSQL);
			db.InitilizeParam(request);
			// InitilizeParam runs on the request first, then the same UserInfo is set on the
			// connection.
			db.UserInfo = (UserInfo)request["__loginUser__"];
			return db;
		}

		public static void Execute(string sql)
		{
			DbAccess db = Open("");
			db.ExecuteNonQuery(sql);
			db.Close();
		}

		public static DataTable Query(string sql)
		{
			DbAccess db = Open("");
			DataTable dt = db.ExecuteQuery(sql);
			db.Close();
			return dt;
		}
	}
}
