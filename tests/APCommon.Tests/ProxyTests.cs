/*
 * Exercises each AppProxy call in-process against the database that TestDb points at. Every test
 * builds its requests with TestDb.Request under its own user number and seeds rows with
 * TestDb.Execute, keying them with a per-test prefix (t05, g07 and so on) so rows from other tests
 * fall outside its filters. Results are checked either in the reply or by reading rows back
 * through TestDb.Query. Some tests also call Common or Serverlib directly on a DbAccess from
 * TestDb.Open, which they close themselves.
 */
using System;
using System.Collections;
using System.Data;
using Obdalin.DBAccess;
using Obdalin.Framework;
using Obdalin.Tables;
using Xunit;

namespace Obdalin.APCommon.Tests
{
	/// <summary>
	/// The calls a client makes on AppProxy, in-process against the test database.
	/// </summary>
	public class ProxyTests
	{
		/// <summary>
		/// xUnit builds a new instance of the class for each test, so every test gets its own
		/// AppProxy.
		/// </summary>
		private AppProxy proxy = new AppProxy();

		[Fact]
		public void LoginIsRefusedPastTheExpiryDate()
		{
			// Only the number and password are set, and the test expects the stored row to put the
			// user past the expiry date. The refusal carries the expiry message and no "user"
			// entry.
			TestDb.Execute("insert into messys04h (user_no,user_pwd) values ('t04','pw')");
			ExchData reply = proxy.CheckUser(TestDb.Request("t04", "user_no", "t04", "user_pwd", "pw"));
			Assert.False(reply.IsSuccess);
			Assert.Equal("用户版本已过使用期限!", ((FrameError)reply["Msg"]).Message);
			Assert.Null(reply["user"]);

			// The same refusal is checked one layer down, through Common.Instance. The UserInfo of
			// the DbAccess must stay marked invalid, and it is still read after Close.
			DbAccess db = TestDb.Open("t04");
			reply = Common.Instance.CheckUser(db, "t04", "pw");
			db.Close();
			Assert.False(reply.IsSuccess);
			Assert.Equal("用户版本已过使用期限!", ((FrameError)reply["Msg"]).Message);
			Assert.False(db.UserInfo.IsValidUser);
		}

		[Fact]
		public void RoleMenuGetListsTheProgramsOfTheUsersRole()
		{
			// Role r05 holds p05a and p05b; the p05c row belongs to role x05 and must not appear.
			// The program and module rows supply the class and module name that each menu entry
			// carries.
			TestDb.Execute("insert into messys04h (user_no,role_no) values ('t05','r05');" +
				"insert into messys06h values ('r05','m05','p05a'),('r05','m05','p05b'),('x05','m05','p05c');" +
				"insert into messys02h (prog_no,prog_nm,prog_cls) values ('p05a','A','Cls'),('p05b','B','Cls'),('p05c','C','Cls');" +
				"insert into messys01h values ('m05','Module 5')");
			// The two menus come back with p05a first, each joined to its module name and program
			// class.
			darolemenuh[] menus = (darolemenuh[])proxy.RoleMenuGet(TestDb.Request("t05"))["roleMnus"];
			Assert.Equal(2, menus.Length);
			Assert.Equal("p05a", menus[0].prog_no);
			Assert.Equal("Module 5", menus[1].modul_nm);
			Assert.Equal("Cls", menus[1].prog_cls);
		}

		[Fact]
		public void NoSEQCountsOnFromTheHighestNumber()
		{
			// KeyList and ValueList are parallel comma lists: code_no=t06 and code_key=k pick the
			// rows whose code_seq is numbered.
			ExchData request = TestDb.Request("t06", "SeqField", "code_seq", "TabName", "mespbimage", "KeyList", "code_no,code_key", "ValueList", "t06,k");
			// With no matching rows, numbering starts at "0001".
			Assert.Equal("0001", proxy.NoSEQ(request));
			TestDb.Execute("insert into mespbimage (guid,code_no,code_key,code_seq) values ('g06a','t06','k','0007'),('g06b','t06','k','0003')");
			// The next number is the highest stored one plus one, kept to four digits: 0007 gives
			// 0008. A count of rows would have given 0003.
			Assert.Equal("0008", proxy.NoSEQ(request));
		}

		[Fact]
		public void DoSureApprovesAndUndoes()
		{
			TestDb.Execute("insert into mesod01h (guid) values ('g07a'),('g07b')");
			// Today's date is read from the database clock so it matches the date DoSure stores.
			string today = (string)TestDb.Query("select to_char(now(),'YYYY/MM/DD')").Rows[0][0];
			// With unDo false, DoSure approves the row. It sets rtd_sure to Y and stamps the user,
			// the date and an eight-character time.
			ExchData reply = proxy.DoSure(TestDb.Request("t07", "tabName", "mesod01h", "guid", "g07a", "unDo", false));
			Assert.Equal("Y", reply["rtd_sure"]);
			DataRow row = TestDb.Query("select * from mesod01h where guid='g07a'").Rows[0];
			Assert.Equal("Y", row["rtd_sure"]);
			Assert.Equal("t07", row["rtd_suser"]);
			Assert.Equal(today, row["rtd_symd"]);
			Assert.Equal(8, row["rtd_stime"].ToString().Length);

			// Undoing does not blank the flag; it sets it to "U".
			proxy.DoSure(TestDb.Request("t07", "tabName", "mesod01h", "guid", "g07a", "unDo", true));
			Assert.Equal("U", TestDb.Query("select rtd_sure from mesod01h where guid='g07a'").Rows[0][0]);

			// LotDoSure approves every guid in the array, including g07a, which was just undone.
			proxy.LotDoSure(TestDb.Request("t07", "tabName", "mesod01h", "guids", new string[] { "g07a", "g07b" }));
			Assert.Equal(2, TestDb.Query("select guid from mesod01h where rtd_sure='Y' and guid like 'g07%'").Rows.Count);
		}

		[Fact]
		public void RawSqlRunsAndCounts()
		{
			// ExecuteNonQuery returns the number of rows affected: two inserted.
			Assert.Equal(2, proxy.ExecuteNonQuery(TestDb.Request("t08", "SQLString", "insert into messys10h values ('t08a','1'),('t08b','2')")));
			// PostgreSQL's count(*) is a bigint, so the boxed result is a long. Assert.Equal on
			// objects needs 2L, not 2.
			Assert.Equal(2L, proxy.ExecuteScalar(TestDb.Request("t08", "SQLString", "select count(*) from messys10h where pb_no like 't08%'")));
			DataTable dt = proxy.ExecuteQuery(TestDb.Request("t08", "SQLString", "select pb_value from messys10h where pb_no like 't08%' order by pb_no"));
			// Ordered by pb_no, row 1 is t08b, whose value is "2".
			Assert.Equal("2", dt.Rows[1][0]);
		}

		[Fact]
		public void FormQueryFldGetReturnsTheFormsQueryFields()
		{
			// Only rows of form f09 within program p09 belong to the result. g09c, on form x, is
			// left out.
			TestDb.Execute("insert into messys03h (guid,prog_no,form_no,obj_no) values ('g09a','p09','f09','a'),('g09b','p09','f09','b'),('g09c','p09','x','c')");
			ExchTable et = (ExchTable)proxy.FormQueryFldGet(TestDb.Request("t09", "progno", "p09", "formno", "f09"))["SYS03D2"];
			Assert.Equal(2, et.DataTable.Rows.Count);
			// The indexer reads obj_no of the first row, "a".
			Assert.Equal("a", et["obj_no"]);
		}

		[Fact]
		public void SystemParametersGiveStoredValuesOrTheDefault()
		{
			TestDb.Execute("insert into messys10h values ('t10a','v1')");
			// KeyList pairs each key with a default, separated by ";". A stored value wins (t10a
			// gives v1), and a missing key falls back to its default (t10b gives d2).
			ExchData reply = proxy.PBValue(TestDb.Request("t10", "KeyList", "t10a,d1;t10b,d2"));
			Assert.Equal("v1", reply["t10a"]);
			Assert.Equal("d2", reply["t10b"]);
			Assert.Equal("v1", proxy.PBValueOne(TestDb.Request("t10", "key", "t10a")));
			// PBValueOne has no default, so a missing key gives an empty string.
			Assert.Equal("", proxy.PBValueOne(TestDb.Request("t10", "key", "t10b")));

			DbAccess db = TestDb.Open("t10");
			// PBValueList takes bare keys, and a missing key gives null at its position.
			string[] values = Serverlib.PBValueList(db, "t10a,t10b");
			db.Close();
			Assert.Equal(new string[] { "v1", null }, values);
		}

		[Fact]
		public void KeyedLookUpsFilterAndKeepTheOrder()
		{
			TestDb.Execute("insert into messys10h values ('t11a','x'),('t11b','x'),('t11c','y')");
			// The filter on pb_value applies even though the select list holds only pb_no, and the
			// query's descending order is kept. t11c is dropped and t11b comes first.
			DataTable dt = proxy.GetDataValue(TestDb.Request("t11", "SQLString", "select pb_no from messys10h where pb_no like 't11%' order by pb_no desc", "KeyList", "pb_value", "ValueList", "x"));
			Assert.Equal(2, dt.Rows.Count);
			Assert.Equal("t11b", dt.Rows[0][0]);

			// GetFldValue reads the FldList columns of tabName from the rows where the KeyList
			// columns equal the ValueList values.
			dt = proxy.GetFldValue(TestDb.Request("t11", "tabName", "messys10h", "FldList", "pb_value", "KeyList", "pb_no", "ValueList", "t11c"));
			Assert.Equal("y", dt.Rows[0][0]);

			DbAccess db = TestDb.Open("t11");
			Assert.Equal("y", Serverlib.GetOneValue(db, "messys10h", "pb_value", "pb_no", "t11c"));
			// GetOneValue gives null when no row matches.
			Assert.Null(Serverlib.GetOneValue(db, "messys10h", "pb_value", "pb_no", "t11z"));
			db.Close();
		}

		[Fact]
		public void IsRecordExistFindsATwinButNotTheRowItself()
		{
			TestDb.Execute("insert into mespbrem (guid,code_no,code_key) values ('g12','t12','k')");
			ExchData request = TestDb.Request("t12", "TableName", "mespbrem", "KeyList", "code_no,code_key", "ValueList", "t12,k");
			// Without a guid, any row with equal keys counts as existing.
			Assert.True(proxy.IsRecordExist(request).IsRecordExist);
			// With a guid, the row holding that guid is skipped, so a record never counts as its
			// own twin.
			request["guid"] = "g12";
			Assert.False(proxy.IsRecordExist(request).IsRecordExist);
			// One value for two keys is refused. The reply is false and carries the key/value
			// mismatch message rather than throwing.
			request["ValueList"] = "t12";
			RecordExist ret = proxy.IsRecordExist(request);
			Assert.False(ret.IsRecordExist);
			Assert.Contains("Keys与Values不同", ret.MsgString);
		}

		[Fact]
		public void SchemaTableHasTheColumnsAndNoRows()
		{
			// A row is inserted first, so an empty result shows that SchemaTable returns only the
			// columns, not the data.
			TestDb.Execute("insert into mespbrem (guid) values ('g13')");
			DataTable dt = proxy.SchemaTable(TestDb.Request("t13", "tabName", "mespbrem"));
			Assert.Equal(0, dt.Rows.Count);
			Assert.True(dt.Columns.Contains("remark"));
		}

		[Fact]
		public void FormGridStyleGetGivesTheGridColumnsInOrder()
		{
			// Eleven columns of grid "dg" are inserted in descending col_index order, plus one
			// column of another grid that must not be returned.
			TestDb.Execute("insert into messys03d1 (guid,prog_no,form_no,dg_name,obj_no,col_index,gb,en) select 'g14'||i,'p14','f14','dg','c'||i,i,'列'||i,'C'||i " +
				"from generate_series(11,1,-1) i;insert into messys03d1 (guid,prog_no,form_no,dg_name,obj_no,col_index) values ('g14x','p14','f14','other','x',0)");
			DataTable dt = (DataTable)proxy.FormGridStyleGet(TestDb.Request("t14", "prog_no", "p14", "form_no", "f14", "dg_name", "dg"))["dtsys03"];
			// Rows come back by col_index. c10 and c11 land after c9, so this is not a text sort
			// of obj_no, which would put c10 second.
			Assert.Equal(11, dt.Rows.Count);
			for (int i = 0; i < 11; i++)
			{
				Assert.Equal("c" + (i + 1), dt.Rows[i]["obj_no"]);
			}
			// The default request language is GB, so caption is taken from the gb column.
			Assert.Equal("列10", dt.Rows[9]["caption"]);
		}

		[Fact]
		public void FormControlsGetCaptionsInTheUsersLanguage()
		{
			TestDb.Execute("insert into messys03h (guid,prog_no,form_no,obj_no,gb,tw,en) values ('g15','p15','f15','a','甲','甲tw','A')");
			ExchData request = TestDb.Request("t15", "prog_no", "p15", "form_no", "f15");
			((UserInfo)request["__loginUser__"]).Language = "EN";
			// With the user's language switched to EN first, the caption comes from the en column.
			DataTable dt = (DataTable)proxy.FormControlsGet(request)["dTsys03h"];
			Assert.Equal("A", dt.Rows[0]["caption"]);
		}

		[Fact]
		public void RoleUserProgTellsWhetherTheRoleHoldsTheProgram()
		{
			TestDb.Execute("insert into messys04h (user_no,role_no) values ('t16','r16');insert into messys06d4 values ('r16','p16','U')");
			// The result is true only when the user's role holds the program with that exact
			// role_user value: U matches, V does not.
			Assert.Equal(true, proxy.RoleUserProg(TestDb.Request("t16", "prog_no", "p16", "user_no", "t16", "role_user", "U"))["ret"]);
			Assert.Equal(false, proxy.RoleUserProg(TestDb.Request("t16", "prog_no", "p16", "user_no", "t16", "role_user", "V"))["ret"]);
		}

		[Fact]
		public void RoleRigthGetGivesTheRightsOfTheUsersRole()
		{
			TestDb.Execute("insert into messys04h (user_no,role_no) values ('t17','r17');insert into messys06h values ('r17','m17','p17'),('x17','m17','p17')");
			// The x17 row for the same program belongs to another role and is excluded.
			DataTable dt = (DataTable)proxy.RoleRigthGet(TestDb.Request("t17", "prog_no", "p17", "form_no", "f17", "role_no", "r17"))["dtsys06"];
			Assert.Equal(1, dt.Rows.Count);
			Assert.Equal("r17", dt.Rows[0]["role_no"]);
		}

		[Fact]
		public void SavedQueryConditionsAreReadBackAndChecked()
		{
			FormQueryObj kept = new FormQueryObj();
			kept.Qufld = "a";
			// Only field "a" is marked checked.
			kept.Quchk = true;
			FormQueryObj other = new FormQueryObj();
			other.Qufld = "b";
			ExchData reply = proxy.RoleQuerySet(TestDb.Request("t18", "prog_no", "p18", "form_no", "f18", "QueryObj", new FormQueryObj[] { kept, other }));
			Assert.True(reply.IsSuccess);
			// Saving the same set again, and then "other" alone, must neither duplicate rows nor
			// drop "a". The read below still finds exactly two.
			proxy.RoleQuerySet(TestDb.Request("t18", "prog_no", "p18", "form_no", "f18", "QueryObj", new FormQueryObj[] { kept, other }));
			proxy.RoleQuerySet(TestDb.Request("t18", "prog_no", "p18", "form_no", "f18", "QueryObj", new FormQueryObj[] { other }));
			FormQueryObj tooLong = new FormQueryObj();
			tooLong.Quval = new string('v', 300);
			// A 300-character value is refused with IsSuccess false, and no third row is added.
			Assert.False(proxy.RoleQuerySet(TestDb.Request("t18", "prog_no", "p18", "form_no", "f18", "QueryObj", new FormQueryObj[] { tooLong })).IsSuccess);

			FormQueryObj[] read = (FormQueryObj[])proxy.RoleQueryGet(TestDb.Request("t18", "prog_no", "p18", "form_no", "f18"))["FormQuery"];
			Assert.Equal(2, read.Length);
			foreach (FormQueryObj q in read)
			{
				// Each field keeps its own check flag: only "a" reads back as checked.
				Assert.Equal(q.Qufld == "a", q.Quchk);
			}
			// FormCheckGet, keyed only by program, lists just the checked fields.
			DataTable check = (DataTable)proxy.FormCheckGet(TestDb.Request("t18", "prog_no", "p18"))["FormCheck"];
			Assert.Equal(1, check.Rows.Count);
			Assert.Equal("a", check.Rows[0]["qu_fld"]);
		}

		[Fact]
		public void FilePathIsSetChangedAndReadBack()
		{
			proxy.FormFilePathSet(TestDb.Request("t19", "prog_no", "p19", "form_no", "f19", "file_ty", "xls", "file_ph", "/a"));
			// A second set with the same program, form and file type replaces the path instead of
			// adding a row.
			proxy.FormFilePathSet(TestDb.Request("t19", "prog_no", "p19", "form_no", "f19", "file_ty", "xls", "file_ph", "/b"));
			Assert.Equal("/b", proxy.FormFilePathGet(TestDb.Request("t19", "prog_no", "p19", "form_no", "f19", "file_ty", "xls"))["file_ph"]);
			Assert.Equal(1, TestDb.Query("select * from messys06d3 where user_no='t19'").Rows.Count);
		}

		[Fact]
		public void ODRTValueIsOneForTheBaseCurrencyElseTheQuotedRate()
		{
			// SYS_ODID stores the base currency. USD has two quotes, and the request date falls
			// between them.
			TestDb.Execute("insert into messys10h values ('SYS_ODID','RMB');insert into messys14h (guid,sys_id,sys_code,sys_rate1,sys_rate2) values ('g20','s20','c20','3','4');" +
				"insert into mespb09d1 values ('USD','2026/01/01',6,8,5,9),('USD','2026/06/01',7,9,1,1)");
			ExchData request = TestDb.Request("t20", "sys_Odid", "RMB", "sys_Date", "2026/03/01", "sys_Id", "s20", "sys_Code", "c20", "sys_Reid", "1");
			// The base currency always rates at 1.
			Assert.Equal(1m, proxy.ODRTValue(request)["RTValue"]);
			request["sys_Odid"] = "USD";
			Assert.Equal(7m, proxy.ODRTValue(request)["RTValue"]);
			request["sys_Reid"] = "2";
			// Changing only sys_Reid changes the figure, so it chooses which quoted rate is
			// returned.
			Assert.Equal(5m, proxy.ODRTValue(request)["RTValue"]);
		}

		[Fact]
		public void TasksGetListsActiveTasksInOrder()
		{
			// g21c is switched off (ts_yn N) and must be left out. The other two are listed by
			// seq_no, so g21b (9001) comes before g21a (9002).
			TestDb.Execute("insert into messystsh (guid,ts_no,seq_no,ts_yn,ts_repl,ts_retm) values ('g21a','t21','9002','Y','D',5),('g21b','t21','9001','Y','D',null),('g21c','t21','9000','N','D',1)");
			dasystsh[] tasks = (dasystsh[])proxy.TasksGet(TestDb.Request("t21"))["da"];
			// TasksGet is not filtered by user, so only this test's tasks are kept.
			ArrayList mine = new ArrayList();
			foreach (dasystsh task in tasks)
			{
				if (task.ts_no == "t21")
				{
					mine.Add(task);
				}
			}
			Assert.Equal(2, mine.Count);
			Assert.Equal("g21b", ((dasystsh)mine[0]).guid);
			Assert.Equal(5, ((dasystsh)mine[1]).ts_retm);
		}

		[Fact]
		public void EdiSettingsAreThoseWithFtpOn()
		{
			// Only settings with ftp_yn Y are returned, for both export and import.
			TestDb.Execute("insert into messys64h (ruid,edi_list,ftp_host,ftp_yn) values ('1','t22','h','Y'),('2','t22x','h','N');" +
				"insert into messys65h (ruid,edi_list,ftp_yn) values (22,'t22','Y'),(23,'t22x','N')");
			dasys64h[] exp = (dasys64h[])proxy.EdiExpGet(TestDb.Request("t22"))["da"];
			Assert.Equal("t22", exp[0].edi_list);
			Assert.Equal("h", exp[0].ftp_host);
			dasys65h[] imp = (dasys65h[])proxy.EdiImpGet(TestDb.Request("t22"))["da"];
			Assert.Single(imp);
			Assert.Equal(22, imp[0].ruid);
		}

		[Fact]
		public void APDateTimeIsTheDatabaseServersClock()
		{
			APDateTime at = proxy.APDateTime(TestDb.Request("t23"));
			Assert.Equal(TestDb.Query("select to_char(now(),'YYYY/MM/DD')").Rows[0][0], at.DateYmd);
			// The time comes back as two-digit hours, minutes and seconds.
			Assert.Matches("^\\d\\d:\\d\\d:\\d\\d$", at.TimeHms);
		}
	}
}
