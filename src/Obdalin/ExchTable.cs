using System;
using System.Data;

namespace Obdalin.DBAccess
{
	public enum TagDBType
	{
		PostgreSQL
	}

	public enum TagDBMoveMethod
	{
		First,
		Previous,
		Next,
		Last
	}

	public enum TagDataType
	{
		INT
	}

	/// <summary>
	/// The database server's date and time.
	/// </summary>
	[Serializable]
	public class APDateTime
	{
		public string DateYmd;
		public string TimeHms;
	}

	/// <summary>
	/// The rows of one table with a current row, as they travel to and from the client.
	/// </summary>
	[Serializable]
	public class ExchTable
	{
		private string tableName;
		private DataTable dataTable;
		private int current = -1;

		public ExchTable(string tableName, string tableKeys)
		{
			this.tableName = tableName;
			dataTable = new DataTable(tableName);
		}

		public string TableName
		{
			get { return tableName; }
		}

		public DataTable DataTable
		{
			get { return dataTable; }
			set
			{
				dataTable = value;
				current = value.Rows.Count > 0 ? 0 : -1;
			}
		}

		/// <summary>
		/// No current row.
		/// </summary>
		public bool Eof
		{
			get { return current < 0 || current >= dataTable.Rows.Count; }
		}

		/// <summary>
		/// A field of the current row; a bool set into a text field is stored as Y/N.
		/// </summary>
		public object this[string field]
		{
			get
			{
				if (Eof)
				{
					return null;
				}
				object value = dataTable.Rows[current][field];
				return value == DBNull.Value ? null : value;
			}
			set
			{
				if (value is bool && dataTable.Columns[field].DataType == typeof(string))
				{
					value = (bool)value ? "Y" : "N";
				}
				dataTable.Rows[current][field] = value == null ? DBNull.Value : value;
			}
		}

		/// <summary>
		/// A new row becomes the current row.
		/// </summary>
		public void PreInsert()
		{
			dataTable.Rows.Add(dataTable.NewRow());
			current = dataTable.Rows.Count - 1;
		}

		/// <summary>
		/// The current row is to be updated.
		/// </summary>
		public void PreUpdate()
		{
			DataRow row = dataTable.Rows[current];
			if (row.RowState == DataRowState.Unchanged)
			{
				row.SetModified();
			}
		}
	}
}
