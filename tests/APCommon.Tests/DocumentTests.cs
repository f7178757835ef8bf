/*
 * Drives AppProxy's table calls end to end against the test database: each test reads a table
 * through a Get call, adds rows with PreInsert, sends them back through the matching Save call,
 * reads them again and deletes by guid. Each test works under its own user and key values (t24 to
 * t34), so the tests keep their rows under different keys. Most also send a row whose key is 60
 * characters and expect only that reply to fail, while the rows saved before it still read back.
 */
using System;
using System.Collections;
using System.Data;
using Obdalin.DBAccess;
using Obdalin.Framework;
using Xunit;

namespace Obdalin.APCommon.Tests
{
	/// <summary>
	/// The table calls of AppProxy: attachments, addresses, remarks, code tables, holds, images and lines.
	/// </summary>
	public class DocumentTests
	{
		/// <summary>
		/// Shared by all calls in one test method; xUnit makes a new DocumentTests instance for
		/// each test, so each test gets its own proxy.
		/// </summary>
		private AppProxy proxy = new AppProxy();

		/// <summary>
		/// Calls the AppProxy method named by method through reflection, so tests can loop over
		/// method names, and returns the ExchTable the reply holds under table. An exception thrown
		/// inside the call reaches the test wrapped in TargetInvocationException, and an unknown
		/// name makes GetMethod return null so the Invoke line throws.
		/// </summary>
		private ExchTable Get(string method, ExchData request, string table)
		{
			ExchData reply = (ExchData)typeof(AppProxy).GetMethod(method).Invoke(proxy, new object[] { request });
			return (ExchTable)reply[table];
		}

		[Fact]
		public void AttachmentsAreSavedListedAndDeleted()
		{
			// The attachments of kind OD under key k24; none are saved yet, so the first read is
			// Eof.
			ExchData request = TestDb.Request("t24", "CodeNo", "OD", "CodeKey", "k24");
			ExchTable et = Get("FilesDataGet", request, "mespbfile");
			Assert.True(et.Eof);
			et.PreInsert();
			et["code_no"] = "OD";
			et["code_key"] = "k24";
			et["file_name"] = "a.txt";
			// Binary content goes into the row as a byte array and must come back equal on the
			// next read.
			et["file_data"] = new byte[] { 1, 2, 3 };
			Assert.True(proxy.FilesDataSave(TestDb.Request("t24", "mespbfile", et)).IsSuccess);
			// A second new row with a 60-character key is expected to fail the save, while the
			// first row, already saved, still reads back below.
			et.PreInsert();
			et["code_key"] = new string('k', 60);
			Assert.False(proxy.FilesDataSave(TestDb.Request("t24", "mespbfile", et)).IsSuccess);

			et = Get("FilesDataGet", request, "mespbfile");
			Assert.Equal(new byte[] { 1, 2, 3 }, et["file_data"]);
			// Deletes by the guid the saved row was given, after which the same read is empty
			// again.
			proxy.FilesDataDel(TestDb.Request("t24", "guid", et["guid"]));
			Assert.True(Get("FilesDataGet", request, "mespbfile").Eof);
		}

		[Fact]
		public void AddressesAreSavedAndMovedThrough()
		{
			// AD_OSEQ is the position moved from and LoadMethod the direction; First ignores the
			// empty position and gives the lowest sequence.
			ExchData request = TestDb.Request("t25", "CodeNo", "CU", "CodeKey", "k25", "AD_OSEQ", "", "LoadMethod", TagDBMoveMethod.First);
			ExchTable et = Get("AddrDataGet", request, "mespbaddh");
			// The sequences go in out of order, so the moves below show they follow the sequence
			// value and not the insert order.
			foreach (string seq in new string[] { "02", "01", "03" })
			{
				et.PreInsert();
				et["code_no"] = "CU";
				et["code_key"] = "k25";
				et["ad_oseq"] = seq;
			}
			proxy.AddrDataSave(TestDb.Request("t25", "mespbaddh", et));
			et.PreInsert();
			et["code_key"] = new string('k', 60);
			Assert.False(proxy.AddrDataSave(TestDb.Request("t25", "mespbaddh", et)).IsSuccess);

			// Trace: First gives 01, Next from 01 gives 02, Next from 03 finds nothing past the
			// end, Previous from 03 gives 02, and Last gives 03.
			Assert.Equal("01", Get("AddrDataGet", request, "mespbaddh")["ad_oseq"]);
			request["AD_OSEQ"] = "01";
			request["LoadMethod"] = TagDBMoveMethod.Next;
			Assert.Equal("02", Get("AddrDataGet", request, "mespbaddh")["ad_oseq"]);
			request["AD_OSEQ"] = "03";
			Assert.True(Get("AddrDataGet", request, "mespbaddh").Eof);
			request["LoadMethod"] = TagDBMoveMethod.Previous;
			Assert.Equal("02", Get("AddrDataGet", request, "mespbaddh")["ad_oseq"]);
			request["LoadMethod"] = TagDBMoveMethod.Last;
			et = Get("AddrDataGet", request, "mespbaddh");
			Assert.Equal("03", et["ad_oseq"]);

			// With 03 deleted, 02 is the Last record; the request still asks for Last.
			proxy.AddrDataDel(TestDb.Request("t25", "guid", et["guid"]));
			Assert.Equal("02", Get("AddrDataGet", request, "mespbaddh")["ad_oseq"]);
		}

		[Fact]
		public void RemarksAreSavedReadAndDeleted()
		{
			// The same round trip as the attachments, with Chinese text in remark that must be
			// stored and read back unchanged.
			ExchData request = TestDb.Request("t26", "CodeNo", "OD", "CodeKey", "k26");
			ExchTable et = Get("RemarkDataGet", request, "mespbrem");
			et.PreInsert();
			et["code_no"] = "OD";
			et["code_key"] = "k26";
			et["remark"] = "备注";
			proxy.RemarkDataSave(TestDb.Request("t26", "mespbrem", et));
			et.PreInsert();
			et["code_key"] = new string('k', 60);
			Assert.False(proxy.RemarkDataSave(TestDb.Request("t26", "mespbrem", et)).IsSuccess);

			et = Get("RemarkDataGet", request, "mespbrem");
			Assert.Equal("备注", et["remark"]);
			proxy.RemarkDataDel(TestDb.Request("t26", "guid", et["guid"]));
			Assert.True(Get("RemarkDataGet", request, "mespbrem").Eof);
		}

		[Fact]
		public void CodeTablesAreSavedAndReadBackByKey()
		{
			// Pairs of call suffix and table name: Get or Save plus the suffix give the method
			// names, the entry after it the table the reply holds.
			string[] tables = { "SYS02H", "messys02h", "SYS03H", "messys03h", "SYS03D1", "messys03d1" };
			for (int i = 0; i < tables.Length; i += 2)
			{
				// Every table is keyed by prog_no p27 here, so each starts empty and must end with
				// exactly one row.
				ExchData request = TestDb.Request("t27", "prog_no", "p27");
				ExchTable et = Get("Get" + tables[i], request, tables[i + 1]);
				Assert.True(et.Eof);
				et.PreInsert();
				et["prog_no"] = "p27";
				ExchData reply = (ExchData)typeof(AppProxy).GetMethod("Save" + tables[i]).Invoke(proxy, new object[] { TestDb.Request("t27", tables[i + 1], et) });
				Assert.True(reply.IsSuccess);

				et = Get("Get" + tables[i], request, tables[i + 1]);
				Assert.Equal(1, et.DataTable.Rows.Count);
				Assert.Equal("p27", et["prog_no"]);
			}
		}

		[Fact]
		public void SystemKindsAreFilledFromTheEnumerations()
		{
			// Enumeration rows of two kinds; the saved codes 1, 3 and 4 must come back with these
			// texts in the r_ columns.
			TestDb.Execute("insert into messys17h values ('enmsys_yid','1','收款'),('enmsys_rate','3','中间价'),('enmsys_rate','4','买入价')");
			ExchData request = TestDb.Request("t28", "sys_id", "s28", "sys_code", "c28");
			ExchTable et = Get("GetSYS14H", request, "messys14h");
			et.PreInsert();
			et["sys_id"] = "s28";
			et["sys_code"] = "c28";
			et["sys_type"] = "1";
			et["sys_rate1"] = "3";
			et["sys_rate2"] = "4";
			Assert.True(proxy.SaveSYS14H(TestDb.Request("t28", "messys14h", et)).IsSuccess);

			et = Get("GetSYS14H", request, "messys14h");
			Assert.Equal("收款", et["r_sys_type"]);
			Assert.Equal("中间价", et["r_sys_rate1"]);
			Assert.Equal("买入价", et["r_sys_rate2"]);
			// Filling the r_ columns on read is expected to leave the row Unchanged, so
			// ExecuteUpdate would skip it if it were sent back.
			Assert.Equal(DataRowState.Unchanged, et.DataTable.Rows[0].RowState);
		}

		[Fact]
		public void StockLocationKindsABCAreKeyedBySaFields()
		{
			// Reading kind X here only supplies the table's columns for the new row.
			ExchTable et = Get("MT00D4_GetData", TestDb.Request("t29", "mt_asid", "X", "mt_asno", "n29"), "mesmt00d4");
			et.PreInsert();
			et["mt_asid"] = "A";
			et["mt_asno"] = "n29";
			et["mt_seq"] = "0001";
			// Saving a kind A row is expected to copy its mt_asno into sa_odseq of the returned
			// row.
			et = Get("MT00D4_SaveData", TestDb.Request("t29", "mesmt00d4", et), "mesmt00d4");
			Assert.Equal("n29", et["sa_odseq"]);
			et.PreInsert();
			et["mt_asid"] = "X";
			et["mt_asno"] = new string('n', 30);
			Assert.False(proxy.MT00D4_SaveData(TestDb.Request("t29", "mesmt00d4", et)).IsSuccess);

			// A kind B read finds the A row through sa_asid, sa_odseq and sa_seq; with sa_asid B
			// nothing matches.
			et = Get("MT00D4_GetData", TestDb.Request("t29", "mt_asid", "B", "sa_asid", "A", "sa_odseq", "n29", "sa_seq", "0001"), "mesmt00d4");
			Assert.Equal("0001", et["mt_seq"]);
			Assert.True(Get("MT00D4_GetData", TestDb.Request("t29", "mt_asid", "B", "sa_asid", "B", "sa_odseq", "n29"), "mesmt00d4").Eof);

			proxy.MT00D4_Delete(TestDb.Request("t29", "guid", et["guid"]));
			// After the delete no row with mt_asno n29 remains in the table.
			Assert.Equal(0, TestDb.Query("select * from mesmt00d4 where mt_asno='n29'").Rows.Count);
		}

		[Fact]
		public void HoldSetsTheHeldDocumentAndSavesTheHold()
		{
			// The document row the hold refers to by hold_code OD and hold_no o30, starting with
			// hold_yn N.
			TestDb.Execute("insert into mesod01h (guid,od_serno,hold_yn) values ('g30','o30','N')");
			ExchData request = TestDb.Request("t30", "hold_code", "OD", "hold_no", "o30");
			ExchTable et = Get("HOLDH_GetData", request, "mesholdh");
			et.PreInsert();
			et["hold_code"] = "OD";
			et["hold_no"] = "o30";
			et["hold_yn"] = "Y";
			// Saving the hold with Y is expected to set the document's hold_yn to Y as well.
			proxy.HOLDH_SaveData(TestDb.Request("t30", "mesholdh", et));
			Assert.Equal("Y", TestDb.Query("select hold_yn from mesod01h where od_serno='o30'").Rows[0][0]);
			et.PreInsert();
			et["hold_code"] = "OD";
			et["hold_no"] = new string('o', 60);
			et["hold_yn"] = "Y";
			Assert.False(proxy.HOLDH_SaveData(TestDb.Request("t30", "mesholdh", et)).IsSuccess);

			et = Get("HOLDH_GetData", request, "mesholdh");
			Assert.Equal("Y", et["hold_yn"]);
			proxy.HOLDH_Delete(TestDb.Request("t30", "guid", et["guid"]));
			Assert.True(Get("HOLDH_GetData", request, "mesholdh").Eof);
		}

		[Fact]
		public void ImagesAreSavedReadAndDeleted()
		{
			ExchData request = TestDb.Request("t31", "code_no", "EL", "code_key", "k31");
			ExchTable et = Get("IMAGE_GetData", request, "mespbimage");
			et.PreInsert();
			et["code_no"] = "EL";
			et["code_key"] = "k31";
			// Images take the same round trip as the attachments, with the content in the image
			// column.
			et["image"] = new byte[] { 9, 8 };
			proxy.IMAGE_SaveData(TestDb.Request("t31", "mespbimage", et));
			et.PreInsert();
			et["code_key"] = new string('k', 60);
			Assert.False(proxy.IMAGE_SaveData(TestDb.Request("t31", "mespbimage", et)).IsSuccess);

			et = Get("IMAGE_GetData", request, "mespbimage");
			Assert.Equal(new byte[] { 9, 8 }, et["image"]);
			proxy.IMAGE_Delete(TestDb.Request("t31", "guid", et["guid"]));
			Assert.True(Get("IMAGE_GetData", request, "mespbimage").Eof);
		}

		[Fact]
		public void QtyUnitUsesTheOrderLineRateElseTheMaterials()
		{
			TestDb.Execute("insert into mesch01d1 values ('c32','0001',10,4);insert into mesel00h values ('e32',3,0)");
			ExchData request = TestDb.Request("t32", "el_no", "e32", "el_qty1", 2m, "ch_no", "c32", "ch_seq", "0001");
			Assert.Equal(5m, proxy.QtyUnit(request)["el_qty"]);
			request["ch_seq"] = "0002";
			Assert.Equal(6m, proxy.QtyUnit(request)["el_qty"]);
		}

		[Fact]
		public void SeqReindexRenumbersTheLines()
		{
			TestDb.Execute("insert into mespbimage (guid,code_no,code_seq) values ('g33a','t33','0001'),('g33b','t33','0002')");
			ArrayList seqList = new ArrayList();
			// Each entry holds two sequence numbers and a guid; g33a and g33b swap, so g33b sorts
			// first afterwards.
			seqList.Add(new string[] { "0001", "0002", "g33a" });
			seqList.Add(new string[] { "0002", "0001", "g33b" });
			proxy.SeqReindex(TestDb.Request("t33", "tabName", "mespbimage", "tabSeqno", "code_seq", "seqList", seqList));
			DataTable dt = TestDb.Query("select guid from mespbimage where code_no='t33' order by code_seq");
			Assert.Equal("g33b", dt.Rows[0][0]);
			Assert.Equal("g33a", dt.Rows[1][0]);
		}

		[Fact]
		public void CheckClsdIsClosedOutsideTheOpenPeriod()
		{
			// Open period for s34: a date inside it is open, its first date counts as closed, a
			// date after its end too, and a sys_id with no period row is closed as well.
			TestDb.Execute("insert into messys18h values ('s34','2026/11/30','2026/12/31')");
			string[] dates = { "2026/12/10", "2026/11/30", "2027/01/01" };
			bool[] closed = { false, true, true };
			for (int i = 0; i < dates.Length; i++)
			{
				Assert.Equal(closed[i], proxy.CheckClsd(TestDb.Request("t34", "sys_id", "s34", "sys_date", dates[i]))["flg_close"]);
			}
			Assert.Equal(true, proxy.CheckClsd(TestDb.Request("t34", "sys_id", "none34", "sys_date", dates[0]))["flg_close"]);
		}
	}
}
