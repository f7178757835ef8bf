/*
 * Checks the framework pieces the AppProxy calls rest on, mostly without AppProxy: where-clause
 * building, ExchTable's current row, ExecuteUpdate's guid-keyed writes, TableBase.GetData's key
 * filter, SqlSplit's move statements, and finally the failure replies AppProxy returns.
 */
using System;
using System.Data;
using Obdalin.DBAccess;
using Obdalin.Framework;
using Xunit;

namespace Obdalin.APCommon.Tests
{
	/// <summary>
	/// The framework rules the calls rest on, and their error paths.
	/// </summary>
	public class FrameworkTests
	{
		/// <summary>
		/// Returns an ExchTable with the table's columns and no rows, through SchemaTable's where
		/// 1=0; the connection is closed, but the filled DataTable stays usable.
		/// </summary>
		private ExchTable Schema(string table)
		{
			DbAccess db = TestDb.Open("");
			ExchTable et = db.ExecuteExchTable(table);
			db.Close();
			return et;
		}

		[Fact]
		public void SqlAddWhereJoinsKeysToValuesOrGivesNothing()
		{
			Assert.Equal("a='1' and b='it''s'", ValidateUtil.SqlAddWhere("", "a,b", "1,it's"));
			Assert.Equal("x>0 and a='1'", ValidateUtil.SqlAddWhere("x>0", "a", "1"));
			// Differing key and value counts give an empty string, even when a condition is passed
			// in.
			Assert.Equal("", ValidateUtil.SqlAddWhere("x>0", "a,b", "1"));
			Assert.Equal("", ValidateUtil.SqlAddWhere("", "", ""));
		}

		[Fact]
		public void ExchTableKeepsItsCurrentRow()
		{
			DataTable dt = new DataTable("t");
			dt.Columns.Add("a");
			dt.Columns.Add("n", typeof(int));
			ExchTable et = new ExchTable("t", "a");
			// An empty table sets the current row to -1, so Eof is true and any field reads null.
			et.DataTable = dt;
			Assert.True(et.Eof);
			Assert.Null(et["a"]);

			dt.Rows.Add("first", 1);
			dt.AcceptChanges();
			et.DataTable = dt;
			Assert.Equal("first", et["a"]);
			// The row is Unchanged after AcceptChanges, so PreUpdate marks it Modified; a row
			// still Added would stay Added.
			et.PreUpdate();
			Assert.Equal(DataRowState.Modified, dt.Rows[0].RowState);

			et.PreInsert();
			Assert.Null(et["a"]);
			// Column a was added without a type, so it is text and the bool is stored as Y; null
			// is stored as DBNull.
			et["a"] = true;
			et["n"] = null;
			Assert.Equal("Y", dt.Rows[1]["a"]);
			Assert.Equal(DBNull.Value, dt.Rows[1]["n"]);
			et["a"] = false;
			Assert.Equal("N", et["a"]);
		}

		[Fact]
		public void ExecuteUpdateInsertsUpdatesAndDeletesByGuid()
		{
			DbAccess db = TestDb.Open("u1");
			ExchTable et = db.ExecuteExchTable("mespbrem");
			// ExecuteUpdate writes only the columns SchemaTable reports for the database table, so
			// this extra column is skipped.
			et.DataTable.Columns.Add("not_in_table");
			foreach (string key in new string[] { "a", "b" })
			{
				et.PreInsert();
				et["code_no"] = "u1";
				et["code_key"] = key;
				et["not_in_table"] = "x";
			}
			db.ExecuteUpdate(et);
			// Each added row without a guid gets Guid.NewGuid in its 36-character form, and the
			// closing AcceptChanges leaves the rows Unchanged.
			Assert.Equal(36, ((string)et.DataTable.Rows[0]["guid"]).Length);
			Assert.Equal(DataRowState.Unchanged, et.DataTable.Rows[1].RowState);

			et.DataTable.Rows[0]["remark"] = "changed";
			// The update and the delete find their rows by the original guid.
			et.DataTable.Rows[1].Delete();
			db.ExecuteUpdate(et);
			DataTable dt = db.ExecuteQuery("select code_key,remark from mespbrem where code_no='u1'");
			db.Close();
			Assert.Equal(1, dt.Rows.Count);
			Assert.Equal("changed", dt.Rows[0]["remark"]);
		}

		[Fact]
		public void GetDataFiltersByTheHeadKeysTheRequestHolds()
		{
			TestDb.Execute("insert into mespbrem (guid,code_no,code_key) values ('g2a','u2','a'),('g2b','u2','b'),('g2c','u2x','a')");
			DbAccess db = TestDb.Open("u2");
			TableBase table = new TableBase(db);
			table.TableName = "mespbrem";
			table.TableKeys = "code_no,code_key";
			db.GetParam["code_no"] = "u2";
			// Only code_no is in the request, so code_key adds no condition: g2a and g2b match,
			// g2c with u2x does not. Once TableHKey is set, code_key is left out again.
			Assert.Equal(2, table.GetData().DataTable.Rows.Count);
			db.GetParam["code_key"] = "a";
			Assert.Equal(1, table.GetData().DataTable.Rows.Count);
			table.TableHKey = "code_no";
			Assert.Equal(2, table.GetData().DataTable.Rows.Count);
			db.Close();
		}

		[Fact]
		public void SqlSplitMovesToOneRecord()
		{
			SqlSplit split = new SqlSplit(TagDBType.PostgreSQL);
			split.SqlSelect = "select * from t where k='1'";
			split.AddWhereForMove("s", "05", TagDBMoveMethod.Previous);
			Assert.Equal("select * from t where k='1' and s<'05' order by s desc limit 1", split.SqlStr);

			split = new SqlSplit(TagDBType.PostgreSQL);
			split.SqlSelect = "select * from t";
			split.AddWhereForMove("s", "05", TagDBMoveMethod.Next);
			Assert.Equal("select * from t where s>'05' order by s limit 1", split.SqlStr);
			// Last only replaces the order, so the Next condition set before stays in the
			// statement.
			split.AddWhereForMove("s", "", TagDBMoveMethod.Last);
			Assert.Equal("select * from t where s>'05' order by s desc limit 1", split.SqlStr);
		}

		[Fact]
		public void AFailedCallRollsBackAndMarksTheReplyFailed()
		{
			AppProxy proxy = new AppProxy();
			// ExceptionText is set only by the FrameError built from an exception, as
			// OnDBAccessErrorLog builds it.
			ExchData reply = proxy.FormFilePathSet(TestDb.Request("u3", "prog_no", "p", "form_no", "f", "file_ty", "a,b", "file_ph", "/x"));
			Assert.False(reply.IsSuccess);
			Assert.NotNull(((FrameError)reply["Msg"]).ExceptionText);

			TestDb.Execute("insert into mesod01h (guid,od_serno,hold_yn) values ('g3','o3','N')");
			ExchTable hold = Schema("mesholdh");
			hold.PreInsert();
			hold["hold_code"] = "OD";
			hold["hold_no"] = "o3";
			// YY is expected to fail the save, and the document's hold_yn must then still be N, so
			// its change was undone together with the hold.
			hold["hold_yn"] = "YY";
			proxy.HOLDH_SaveData(TestDb.Request("u3", "mesholdh", hold));
			Assert.Equal("N", TestDb.Query("select hold_yn from mesod01h where guid='g3'").Rows[0][0]);

			// A row p3 already exists, so saving another p3 is expected to fail with a FrameError
			// in Msg.
			TestDb.Execute("insert into messys02h (prog_no) values ('p3')");
			ExchTable prog = Schema("messys02h");
			prog.PreInsert();
			prog["prog_no"] = "p3";
			reply = proxy.SaveSYS02H(TestDb.Request("u3", "messys02h", prog));
			Assert.False(reply.IsSuccess);
			Assert.IsType<FrameError>(reply["Msg"]);
		}
	}
}
