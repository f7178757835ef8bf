using System;
using System.Collections;
using System.Data;
using Npgsql;
using Obdalin.Framework;

namespace Obdalin.DBAccess
{
	/// <summary>
	/// One connection to the database for one call, with the call's request and reply.
	/// </summary>
	public class DbAccess
	{
		private NpgsqlConnection conn;
		private NpgsqlTransaction tran;
		private TagDBType dbType;
		private ArrayList parameters = new ArrayList();
		private ExchData getParam;
		private ExchData sendParam = new ExchData();
		private UserInfo userInfo;

		/// <summary>
		/// The connection opens here, so every CreateDB must be paired with Close.
		/// </summary>
		private DbAccess(string connString, TagDBType type)
		{
			dbType = type;
			conn = new NpgsqlConnection(connString);
			conn.Open();
		}

		public static DbAccess CreateDB(string connString, TagDBType type)
		{
			return new DbAccess(connString, type);
		}

		public TagDBType DbType
		{
			get { return dbType; }
		}

		public UserInfo UserInfo
		{
			get { return userInfo; }
			set { userInfo = value; }
		}

		public ExchData GetParam
		{
			get { return getParam; }
		}

		public ExchData SendParam
		{
			get { return sendParam; }
		}

		/// <summary>
		/// The request becomes GetParam, SendParam a new reply.
		/// </summary>
		public void InitilizeParam(ExchData param)
		{
			getParam = param;
			// A fresh reply for each request. An earlier SendParam held by a caller stays as it
			// was.
			sendParam = new ExchData();
		}

		private NpgsqlCommand Command(string sql)
		{
			// Passing tran puts every command after BeginTran into that transaction, until Commit
			// or Rollback clears it.
			return new NpgsqlCommand(sql, conn, tran);
		}

		private DataTable Fill(NpgsqlCommand cmd)
		{
			DataTable dt = new DataTable("Table");
			NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd);
			da.Fill(dt);
			return dt;
		}

		public IDataReader ExecuteReader(string sql)
		{
			return Command(sql).ExecuteReader();
		}

		/// <summary>
		/// A forward-only reader, as ExecuteReader.
		/// </summary>
		public IDataReader ExecuteReaderFast(string sql)
		{
			return ExecuteReader(sql);
		}

		public object ExecuteScalar(string sql)
		{
			return Command(sql).ExecuteScalar();
		}

		public DataTable ExecuteQuery(string sql)
		{
			return Fill(Command(sql));
		}

		public int ExecuteNonQuery(string sql)
		{
			return Command(sql).ExecuteNonQuery();
		}

		public void BeginTran()
		{
			tran = conn.BeginTransaction();
		}

		public void Commit()
		{
			// Needs a prior BeginTran; without one, tran is null and this throws.
			tran.Commit();
			tran = null;
		}

		public void Rollback()
		{
			// With no transaction open this does nothing, so a catch can call it whether or not
			// BeginTran ran.
			if (tran != null)
			{
				tran.Rollback();
				tran = null;
			}
		}

		public void Close()
		{
			conn.Close();
		}

		public void ClearParameters()
		{
			parameters.Clear();
		}

		public void AddParameter(string name, object value)
		{
			// A null value is sent as SQL NULL.
			parameters.Add(new DictionaryEntry(name, value == null ? DBNull.Value : value));
		}

		public void AddParameter(string name, object value, int size)
		{
			// size here, and type in the next overload, are not used.
			AddParameter(name, value);
		}

		/// <summary>
		/// The value goes as it is: the procedures take text keys.
		/// </summary>
		public void AddParameter(string name, object value, int size, TagDataType type)
		{
			AddParameter(name, value);
		}

		/// <summary>
		/// A PostgreSQL function returns its rows as a set: no cursor parameter is needed.
		/// </summary>
		public void AddOutCursor()
		{
		}

		/// <summary>
		/// Runs the database function with the parameters added, in their order, and returns its rows.
		/// </summary>
		public DataTable ExecuteProcedure(string name)
		{
			// Parameters are not cleared after the call, so call ClearParameters before adding the
			// next call's values. Adding a and then b gives "select * from name(@a,@b)".
			NpgsqlCommand cmd = Command("");
			string args = "";
			foreach (DictionaryEntry p in parameters)
			{
				args += (args == "" ? "@" : ",@") + p.Key;
				cmd.Parameters.AddWithValue((string)p.Key, p.Value);
			}
			cmd.CommandText = "select * from " + name + "(" + args + ")";
			return Fill(cmd);
		}

		/// <summary>
		/// The table's columns, no rows.
		/// </summary>
		public DataTable SchemaTable(string table)
		{
			// where 1=0 matches no row, so only the columns come back.
			DataTable dt = ExecuteQuery("select * from " + table + " where 1=0");
			dt.TableName = table;
			return dt;
		}

		public ExchTable ExecuteExchTable(string table)
		{
			ExchTable et = new ExchTable(table, "");
			et.DataTable = SchemaTable(table);
			return et;
		}

		public ExchTable ExecuteExchTable(string table, string keys, string sql)
		{
			DataTable dt = ExecuteQuery(sql);
			dt.TableName = table;
			ExchTable et = new ExchTable(table, keys);
			et.DataTable = dt;
			return et;
		}

		/// <summary>
		/// The rows of table where keyList = valueList, more a further condition.
		/// </summary>
		public ExchTable ExecuteExchTable(string table, string keyList, string valueList, string more)
		{
			string where = ValidateUtil.SqlAddWhere(more, keyList, valueList);
			return ExecuteExchTable(table, keyList, "select * from " + table + " where " + where);
		}

		/// <summary>
		/// sql is SqlSplit's statement for the move: the one record it reaches, none past either end.
		/// </summary>
		public ExchTable ExecuteExchTable(string table, string keys, string sql, TagDBMoveMethod move)
		{
			// move is not used; sql must already hold the move condition.
			return ExecuteExchTable(table, keys, sql);
		}

		/// <summary>
		/// Writes the added, changed and deleted rows, by guid, in the columns the database table has.
		/// </summary>
		public void ExecuteUpdate(ExchTable et)
		{
			DataTable dt = et.DataTable;
			DataColumnCollection dbColumns = SchemaTable(et.TableName).Columns;
			foreach (DataRow row in dt.Rows)
			{
				NpgsqlCommand cmd = Command("");
				string names = "";
				string values = "";
				string sets = "";
				// A new row without a guid gets one before the insert, so it can be updated or
				// deleted by guid later. The && makes row["guid"] be read only when the column
				// exists.
				if (row.RowState == DataRowState.Added && dt.Columns.Contains("guid") && ValidateUtil.ToString(row["guid"]) == "")
				{
					row["guid"] = Guid.NewGuid().ToString();
				}
				if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
				{
					foreach (DataColumn dc in dt.Columns)
					{
						// Columns the database table lacks are left out. Columns guid, a and a
						// client-only x give "insert into t (guid,a) values (@p0,@p1)".
						if (dbColumns.Contains(dc.ColumnName))
						{
							string p = "@p" + cmd.Parameters.Count;
							names += (names == "" ? "" : ",") + dc.ColumnName;
							values += (values == "" ? "" : ",") + p;
							sets += (sets == "" ? "" : ",") + dc.ColumnName + "=" + p;
							cmd.Parameters.AddWithValue(p, row[dc]);
						}
					}
				}
				if (row.RowState != DataRowState.Added)
				{
					// Uses the Original version because a deleted row has no current values, and a
					// changed guid must still find the stored row.
					cmd.Parameters.AddWithValue("@guid", row["guid", DataRowVersion.Original]);
				}
				switch (row.RowState)
				{
					case DataRowState.Added:
						cmd.CommandText = "insert into " + et.TableName + " (" + names + ") values (" + values + ")";
						break;
					case DataRowState.Modified:
						cmd.CommandText = "update " + et.TableName + " set " + sets + " where guid=@guid";
						break;
					case DataRowState.Deleted:
						cmd.CommandText = "delete from " + et.TableName + " where guid=@guid";
						break;
					default:
						// Unchanged rows send no command.
						continue;
				}
				cmd.ExecuteNonQuery();
			}
			// Runs only after every row is written. If one row throws, earlier rows are already in
			// the database, but all rows keep their states.
			dt.AcceptChanges();
		}

		/// <summary>
		/// The database server's clock now.
		/// </summary>
		public APDateTime APDateTime
		{
			get
			{
				// Each read runs a query on the server.
				DataRow row = ExecuteQuery("select to_char(now(),'YYYY/MM/DD'),to_char(now(),'HH24:MI:SS')").Rows[0];
				APDateTime at = new APDateTime();
				at.DateYmd = (string)row[0];
				at.TimeHms = (string)row[1];
				return at;
			}
		}

		/// <summary>
		/// Logs the failure and marks the reply failed.
		/// </summary>
		public void OnDBAccessErrorLog(string where, Exception e, string level)
		{
			// level is not used, and a later failure replaces Msg.
			LoggedError.EventLog(e);
			sendParam.IsSuccess = false;
			sendParam["Msg"] = new FrameError(e, where + ": " + e.Message);
		}

		/// <summary>
		/// The next document number of kind sysId/sysCode in the month of sysDate: sysCode + yyMM + serial,
		/// skipping a number that stands in tableName.keyCode or in the comma list valueList.
		/// The kind's counter stays locked until the open transaction (or its own, without one) ends.
		/// </summary>
		public string AutoNOA(string sysDate, string sysId, string sysCode, string tableName, string keyCode, string valueList)
		{
			DateTime date = DateTime.Parse(sysDate);
			// When the caller already has a transaction open, the counter update joins it. The
			// lock then lasts until the caller commits or rolls back.
			bool ownTran = tran == null;
			if (ownTran)
			{
				BeginTran();
			}
			// The advisory lock makes concurrent calls for the same kind and month wait, so no two
			// of them read the same counter. A hashtext collision between kinds only adds waiting.
			NpgsqlCommand lockCmd = Command("select pg_advisory_xact_lock(hashtext(@kind))");
			lockCmd.Parameters.AddWithValue("@kind", "messys16h," + sysId + "," + sysCode + "," + date.ToString("yyyyMM"));
			lockCmd.ExecuteNonQuery();
			string keys = "sys_id,sys_code,sys_yy,sys_mm";
			ExchTable et = ExecuteExchTable("messys16h", keys, sysId + "," + sysCode + "," + date.ToString("yyyy") + "," + date.ToString("MM"), "");
			// No counter row yet means the month starts at serial 1.
			int serial = et.Eof ? 0 : Convert.ToInt32(et["sys_seq"]);
			// Commas on both ends make the match whole-item: in ",A10," the number A1 is not
			// found.
			string used = "," + valueList + ",";
			string no;
			do
			{
				serial++;
				// Four digits with leading zeros: serial 7 gives sysCode + yyMM + "0007". Past
				// 9999 the serial simply grows to five digits.
				no = sysCode + date.ToString("yyMM") + serial.ToString("0000");
			}
			while (used.IndexOf("," + no + ",") >= 0 || (tableName != "" && ExecuteScalar("select " + keyCode + " from " + tableName + " where " + keyCode + "='" + no.Replace("'", "''") + "'") != null));

			if (et.Eof)
			{
				et.PreInsert();
				et["sys_id"] = sysId;
				et["sys_code"] = sysCode;
				et["sys_yy"] = date.ToString("yyyy");
				et["sys_mm"] = date.ToString("MM");
			}
			else
			{
				et.PreUpdate();
			}
			// The counter keeps the last serial issued, so numbers skipped in the loop are not
			// offered again.
			et["sys_seq"] = serial;
			ExecuteUpdate(et);
			if (ownTran)
			{
				Commit();
			}
			return no;
		}
	}
}
