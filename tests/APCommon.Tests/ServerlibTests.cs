/*
 * Covers Serverlib calls that are made straight on a DbAccess: running order numbers, account
 * codes and customer addresses. Numbering tests first clear or seed the rows they count from. One
 * test runs two connections on two threads to check that a held transaction makes the other caller
 * wait for its number.
 */
using System;
using System.Threading;
using Obdalin.DBAccess;
using Xunit;

namespace Obdalin.APCommon.Tests
{
	/// <summary>
	/// The public calls of Serverlib that no AppProxy method wraps.
	/// </summary>
	public class ServerlibTests
	{
		[Fact]
		public void AutoODNOStartsAtA00001AndSkipsUsedNumbers()
		{
			// Clearing the OD counter rows and the used numbers makes the sequence restart, with
			// only A00002 marked used.
			TestDb.Execute("delete from mesodnoh where od_type='OD';delete from mesod01d1;insert into mesod01d1 values ('A00002')");
			DbAccess db = TestDb.Open("t35");
			Assert.Equal("A00001", Serverlib.AutoODNO(db));
			// A00002 is already used, so the second call skips to A00003.
			Assert.Equal("A00003", Serverlib.AutoODNO(db));
			db.Close();
		}

		/// <summary>
		/// Written by the other thread, and read only after Join.
		/// </summary>
		private string secondNo;

		private void NextNumberIn202702(object db)
		{
			secondNo = Serverlib.AutoNOA((DbAccess)db, "2027/02/01", "t36", "SO", "", "", "");
		}

		[Fact]
		public void AutoNOANumbersByKindAndMonthSkippingUsedOnes()
		{
			TestDb.Execute("insert into mesod01h (guid,od_serno) values ('g36','SO26120003')");
			DbAccess db = TestDb.Open("t36");
			// Numbers are kind plus two-digit year and month plus a four-digit serial, starting at
			// 0001 in a new month.
			Assert.Equal("SO26120001", Serverlib.AutoNOA(db, "2026/12/10", "t36", "SO", "mesod01h", "od_serno", ""));
			// The answer, 0004, passes both the number given last and SO26120003, which is already
			// stored in od_serno.
			Assert.Equal("SO26120004", Serverlib.AutoNOA(db, "2026/12/10", "t36", "SO", "mesod01h", "od_serno", "SO26120002"));
			// A new month restarts at 0001; empty table and column names mean no used-number
			// check.
			Assert.Equal("SO27010001", Serverlib.AutoNOA(db, "2027/01/05", "t36", "SO", "", "", ""));
			db.Close();

			DbAccess first = TestDb.Open("t36");
			DbAccess second = TestDb.Open("t36");
			// The first connection holds its transaction open while the second thread asks for a
			// number. The 500 ms sleep lets that call start before the commit. The test expects it
			// to wait and get 0002, not 0001.
			first.BeginTran();
			string firstNo = Serverlib.AutoNOA(first, "2027/02/01", "t36", "SO", "", "", "");
			Thread other = new Thread(new ParameterizedThreadStart(NextNumberIn202702));
			other.Start(second);
			Thread.Sleep(500);
			first.Commit();
			other.Join();
			Assert.Equal("SO27020001", firstNo);
			Assert.Equal("SO27020002", secondNo);
			first.Close();
			second.Close();
		}

		[Fact]
		public void AccountCodesAreTheStoredOnes()
		{
			TestDb.Execute("insert into mesacnod1 values ('t37a','1001'),('t37b','1002')");
			DbAccess db = TestDb.Open("t37");
			Assert.Equal("1001", Serverlib.ACValueOne(db, "t37a"));
			// A missing account key gives null at its position.
			Assert.Equal(new string[] { "1002", null }, Serverlib.ACValueList(db, "t37b,t37z"));
			db.Close();
		}

		[Fact]
		public void CustomerAddressesGiveThe13Fields()
		{
			// CH_ADDR names c38, which is how CuchAddr finds its customer without an argument. The
			// two address rows carry address codes 01 and 02.
			TestDb.Execute("insert into mescusuh values ('c38','客户','01','02','N');insert into messys10h values ('CH_ADDR','c38');" +
				"insert into mespbaddh values ('g38a','CU','c38','01','n','t','1','2','3','e','h','z','地址一'),('g38b','CU','c38','02','n','t','1','2','3','e','h','z','地址二')");
			string[] calls = { "CusuPoar", "CusuIvar", "CuchAddr", "CusuAddr" };
			string[] addresses = { "地址一", "地址二", "地址一", "地址二" };
			for (int i = 0; i < calls.Length; i++)
			{
				DbAccess db = TestDb.Open("t38");
				// CuchAddr takes only the connection, CusuAddr also takes customer and address
				// code, and the other two take the customer.
				object[] args = i == 2 ? new object[] { db } : i == 3 ? new object[] { db, "c38", "02" } : new object[] { db, "c38" };
				string[] ret = (string[])typeof(Serverlib).GetMethod(calls[i]).Invoke(null, args);
				// A query after the call checks that the connection is still usable.
				db.ExecuteScalar("select 1");
				db.Close();
				Assert.Equal(13, ret.Length);
				// Index 9 is the address line, 10 the customer number and 12 its name.
				Assert.Equal(addresses[i], ret[9]);
				Assert.Equal("c38", ret[10]);
				Assert.Equal("客户", ret[12]);
			}
		}
	}
}
