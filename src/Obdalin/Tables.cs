/*
 * Serializable classes of public fields, with no logic, holding what their summaries name: a
 * login's user, one menu program, one scheduled task and the EDI export and import settings. Being
 * Serializable lets them cross the .NET Remoting boundary the example host configures, and callers
 * read and write their fields directly.
 */
using System;

namespace Obdalin.Tables
{
	/// <summary>
	/// The user a login returns.
	/// </summary>
	[Serializable]
	public class dasys04h
	{
		public string user_name;
		public string role_no;
		public string org_no;
		/// <summary>
		/// The only bool of this class; left unset, it is false.
		/// </summary>
		public bool flg_login;
		public string mail_addr;
		public string mail_user;
		public string mail_pwd;
		public string mail_smtp;
		public string user_org;
		public string user_use;
	}

	/// <summary>
	/// One program of the user's menu.
	/// </summary>
	[Serializable]
	public class darolemenuh
	{
		public string modul_no;
		public string modul_nm;
		public string prog_no;
		public string prog_nm;
		public string prog_ph;
		public string prog_app;
		public string prog_cls;
		public string prog_st;
		public string help_ph;
	}

	/// <summary>
	/// One scheduled task.
	/// </summary>
	[Serializable]
	public class dasystsh
	{
		public string guid;
		public string ts_no;
		public string seq_no;
		public string ts_repl;
		/// <summary>
		/// An int, so an unset value reads as 0 rather than null.
		/// </summary>
		public int ts_retm;
		public string ts_time;
		public string ts_last;
		public string ts_next;
		public string ts_lstm;
		public string ts_lsmk;
		public string remark;
		public string prog_app;
		public string prog_cls;
		public string prog_st;
		public string ts_mutex;
	}

	/// <summary>
	/// One EDI export setting.
	/// </summary>
	[Serializable]
	public class dasys64h
	{
		public string edi_list;
		public string temp_dir;
		public string ftp_host;
		public string ftp_port;
		public string ftp_user;
		public string ftp_pass;
		public string ftp_path;
	}

	/// <summary>
	/// One EDI import setting.
	/// </summary>
	[Serializable]
	public class dasys65h
	{
		/// <summary>
		/// The one field dasys65h has beyond the fields of dasys64h; an unset value is 0.
		/// </summary>
		public int ruid;
		public string edi_list;
		public string temp_dir;
		public string ftp_host;
		public string ftp_port;
		public string ftp_user;
		public string ftp_pass;
		public string ftp_path;
	}
}
