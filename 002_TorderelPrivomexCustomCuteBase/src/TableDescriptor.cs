using System;
using System.Collections;
using System.Data;

namespace Torderel.Privomex.Custom.CuteBase {
	/// <summary>
	/// Description of a table: its schema, name and columns (ColumnDescriptor by column name).
	/// </summary>
	public class TableDescriptor {
		private string _schemaName;
		private string _tableName;
		private Hashtable _columns = new Hashtable(StringComparer.OrdinalIgnoreCase);

		public TableDescriptor(string schemaName, string tableName) {
			_schemaName = schemaName;
			_tableName = tableName;
		}

		/// <summary>
		/// builds the columns from rows of DbHelper.GetDataDictionary
		/// </summary>
		public TableDescriptor(string schemaName, string tableName, DataRow[] columnRows) : this(schemaName, tableName) {
			foreach (DataRow dr in columnRows) {
				ColumnDescriptor cd = new ColumnDescriptor();
				cd.ColumnName = "" + dr["COLUMN_NAME"];
				cd.ColumnOrdinal = Convert.ToInt32(dr["ORDINAL_POSITION"]);
				cd.DataType = "" + dr["datatype"];
				cd.IsNullable = "YES".Equals("" + dr["IS_NULLABLE"], StringComparison.OrdinalIgnoreCase);
				string pk = "" + dr["PK_ORDER"];
				cd.IsPrimaryKey = pk.Length > 0;
				cd.PkOrdinal = cd.IsPrimaryKey ? Convert.ToInt32(pk) : 0;
				if (dr["CHARACTER_MAXIMUM_LENGTH"] != DBNull.Value) cd.MaxLength = Convert.ToInt32(dr["CHARACTER_MAXIMUM_LENGTH"]);
				if (dr["NUMERIC_SCALE"] != DBNull.Value) cd.NumScale = Convert.ToInt32(dr["NUMERIC_SCALE"]);
				AddColumnDescriptor(cd);
			}
		}

		public string SchemaName { get { return _schemaName; } }
		public string TableName { get { return _tableName; } }

		/// <summary>
		/// ColumnDescriptor by column name; a missing name gives null
		/// </summary>
		public Hashtable Columns { get { return _columns; } }

		public void AddColumnDescriptor(ColumnDescriptor cd) {
			cd.TableDescriptor = this;
			_columns[cd.ColumnName] = cd;
		}
	}
}
