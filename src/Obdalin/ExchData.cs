using System;
using System.Collections;
using Obdalin.DBAccess;

namespace Obdalin.Framework
{
	/// <summary>
	/// Named values a client and AppProxy exchange.
	/// </summary>
	[Serializable]
	public class ExchData
	{
		private Hashtable values = new Hashtable();
		private bool isSuccess = true;

		public object this[string name]
		{
			get { return values[name]; }
			set { values[name] = value; }
		}

		public bool IsSuccess
		{
			get { return isSuccess; }
			set { isSuccess = value; }
		}

		public string GetString(string name)
		{
			return ValidateUtil.ToString(values[name]);
		}

		public decimal GetDecimal(string name)
		{
			object value = values[name];
			return (value == null || value == DBNull.Value) ? 0m : Convert.ToDecimal(value);
		}
	}

	/// <summary>
	/// The caller's login, carried under "__loginUser__".
	/// </summary>
	[Serializable]
	public class UserInfo
	{
		public string ConnString;
		public TagDBType DBType;
		public string UserNo;
		public string UserName;
		public string RoleNo;
		public string OrgNo;
		public string Language;
		public bool IsValidUser;
	}

	/// <summary>
	/// A failure sent back to the client.
	/// </summary>
	[Serializable]
	public class FrameError
	{
		public readonly string Message;
		public readonly string ExceptionText;

		public FrameError(string msg)
		{
			Message = msg;
		}

		public FrameError(Exception ex, string msg)
		{
			Message = msg;
			ExceptionText = ex.ToString();
		}
	}

	[Serializable]
	public class RecordExist
	{
		public bool IsRecordExist;
		public string MsgString = "";
	}

	/// <summary>
	/// One saved query condition of a form.
	/// </summary>
	[Serializable]
	public class FormQueryObj
	{
		public string Qulnk;
		public string Qufld;
		public string Qurem;
		public string Quval;
		public bool Quchk;
	}
}
