using System.Data;
using Obdalin.Framework;

namespace Obdalin.DBAccess
{
	public delegate void TableSchemaEventHander(object sender, ExchTable dt);

	public delegate void TableRowPackEventHander(object sender, DataRow dr);

	/// <summary>
	/// Reads, saves and deletes the rows of one table for the request in odb.
	/// </summary>
	public class TableBase
	{
		protected DbAccess odb;
		private string tableName = "";
		private string tableKeys = "";
		private string tableHKey = "";

		public event TableSchemaEventHander TableSchema;
		public event TableRowPackEventHander TableRowPack;

		public TableBase(DbAccess odb)
		{
			this.odb = odb;
		}

		public string TableName
		{
			get { return tableName; }
			set { tableName = value; }
		}

		public string TableKeys
		{
			get { return tableKeys; }
			set { tableKeys = value; }
		}

		public string TableHKey
		{
			get { return tableHKey; }
			set { tableHKey = value; }
		}

		/// <summary>
		/// The rows whose TableHKey fields (else TableKeys) equal the request's values of those names.
		/// </summary>
		public ExchTable GetData()
		{
			string keys = TableHKey != "" ? TableHKey : TableKeys;
			string where = "";
			foreach (string key in keys.Split(','))
			{
				string field = key.Trim();
				object value = odb.GetParam[field];
				if (value != null)
				{
					where += (where == "" ? " where " : " and ") + field + "='" + ValidateUtil.ToString(value).Replace("'", "''") + "'";
				}
			}
			ExchTable et = odb.ExecuteExchTable(TableName, TableKeys, "select * from " + TableName + where);
			if (TableSchema != null)
			{
				TableSchema(this, et);
			}
			if (TableRowPack != null)
			{
				foreach (DataRow dr in et.DataTable.Rows)
				{
					TableRowPack(this, dr);
				}
			}
			et.DataTable.AcceptChanges();
			return et;
		}

		public ExchTable SaveData()
		{
			return SaveData((ExchTable)odb.GetParam[TableName]);
		}

		public ExchTable SaveData(ExchTable et)
		{
			odb.ExecuteUpdate(et);
			return et;
		}

		public void Delete(string guid)
		{
			odb.ExecuteNonQuery("delete from " + TableName + " where guid='" + ValidateUtil.ToString(guid).Replace("'", "''") + "'");
		}

		/// <summary>
		/// Deletes the row whose guid the request holds.
		/// </summary>
		public void Delete()
		{
			Delete(odb.GetParam.GetString("guid"));
		}
	}

	/// <summary>
	/// Builds the statement that moves to one record.
	/// </summary>
	public class SqlSplit
	{
		private string sqlSelect = "";
		private string where = "";
		private string order = "";

		/// <summary>
		/// PostgreSQL is the database served: its syntax is the one built.
		/// </summary>
		public SqlSplit(TagDBType dbType)
		{
		}

		public string SqlSelect
		{
			set { sqlSelect = value; }
		}

		/// <summary>
		/// First: lowest field; Last: highest; Next: lowest above value; Previous: highest below value.
		/// </summary>
		public void AddWhereForMove(string field, string value, TagDBMoveMethod method)
		{
			string text = "'" + ValidateUtil.ToString(value).Replace("'", "''") + "'";
			switch (method)
			{
				case TagDBMoveMethod.First:
					order = field;
					break;
				case TagDBMoveMethod.Last:
					order = field + " desc";
					break;
				case TagDBMoveMethod.Next:
					where = field + ">" + text;
					order = field;
					break;
				case TagDBMoveMethod.Previous:
					where = field + "<" + text;
					order = field + " desc";
					break;
			}
		}

		/// <summary>
		/// The whole statement, one row.
		/// </summary>
		public string SqlStr
		{
			get
			{
				string sql = sqlSelect;
				if (where != "")
				{
					sql += (sql.ToLower().IndexOf("where ") > 0 ? " and " : " where ") + where;
				}
				return sql + " order by " + order + " limit 1";
			}
		}
	}
}
