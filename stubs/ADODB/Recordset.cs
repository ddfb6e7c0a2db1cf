/*
 * Stand-in for the ADODB interop assembly (Microsoft ActiveX Data Objects), which Mono lacks.
 * Only the in-memory, disconnected recordset that ExcelClass builds from a DataTable and that
 * Excel's Range.CopyFromRecordset reads: append fields, open, add rows, set field values and walk
 * the rows. No connection or provider is involved.
 */
using System;
using System.Collections.Generic;

namespace ADODB
{
	public enum DataTypeEnum
	{
		adSmallInt = 2, adInteger = 3, adSingle = 4, adDouble = 5, adCurrency = 6, adDate = 7,
		adBoolean = 11, adTinyInt = 16, adBigInt = 20, adVarWChar = 202
	}

	public enum FieldAttributeEnum { adFldUnspecified = -1, adFldIsNullable = 32 }

	public enum CursorLocationEnum { adUseServer = 2, adUseClient = 3 }

	public enum CursorTypeEnum { adOpenUnspecified = -1, adOpenStatic = 3 }

	public enum LockTypeEnum { adLockUnspecified = -1, adLockOptimistic = 3 }

	public class Recordset
	{
		internal readonly List<object[]> Rows = new List<object[]>();
		internal int Position;
		internal bool IsOpen;

		public Recordset() { Fields = new Fields(this); }

		public Fields Fields { get; }
		public CursorLocationEnum CursorLocation { get; set; } = CursorLocationEnum.adUseServer;
		public bool EOF { get { return Position >= Rows.Count; } }

		/// <summary>Opens the recordset; with no source it becomes an empty, disconnected one over
		/// the appended fields.</summary>
		public void Open(object Source, object ActiveConnection, CursorTypeEnum CursorType = CursorTypeEnum.adOpenUnspecified,
			LockTypeEnum LockType = LockTypeEnum.adLockUnspecified, int Options = -1)
		{
			if (IsOpen)
				throw new InvalidOperationException("Operation is not allowed when the object is open.");
			if (Fields.Count == 0)
				throw new InvalidOperationException("The recordset has no fields.");
			IsOpen = true;
			Position = 0;
		}

		public void AddNew(object FieldList = null, object Values = null)
		{
			CheckOpen();
			Rows.Add(new object[Fields.Count]);
			Position = Rows.Count - 1;
		}

		public void Update(object Fields = null, object Values = null) { CheckOpen(); }

		public void MoveFirst() { CheckOpen(); Position = 0; }

		public void MoveNext()
		{
			CheckOpen();
			if (EOF)
				throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
			Position++;
		}

		internal void CheckOpen()
		{
			if (!IsOpen)
				throw new InvalidOperationException("Operation is not allowed when the object is closed.");
		}
	}

	public class Fields
	{
		private readonly Recordset _rs;
		private readonly List<Field> _fields = new List<Field>();

		internal Fields(Recordset rs) { _rs = rs; }

		public int Count { get { return _fields.Count; } }

		/// <summary>A field by 0-based position or by name.</summary>
		public Field this[object Index]
		{
			get
			{
				if (Index is string name)
					return _fields.Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
						?? throw new IndexOutOfRangeException("Item cannot be found in the collection: " + name);
				return _fields[Convert.ToInt32(Index)];
			}
		}

		public void Append(string Name, DataTypeEnum Type, int DefinedSize = 0,
			FieldAttributeEnum Attrib = FieldAttributeEnum.adFldUnspecified, object FieldValue = null)
		{
			if (_rs.IsOpen)
				throw new InvalidOperationException("Operation is not allowed when the object is open.");
			_fields.Add(new Field(_rs, _fields.Count, Name, Type));
		}
	}

	public class Field
	{
		private readonly Recordset _rs;
		private readonly int _index;

		internal Field(Recordset rs, int index, string name, DataTypeEnum type)
		{
			_rs = rs; _index = index; Name = name; Type = type;
		}

		public string Name { get; }
		public DataTypeEnum Type { get; }

		/// <summary>The value in the current row; DBNull when the row holds none.</summary>
		public object Value
		{
			get { return Current()[_index] ?? DBNull.Value; }
			set { Current()[_index] = value; }
		}

		private object[] Current()
		{
			_rs.CheckOpen();
			if (_rs.EOF)
				throw new InvalidOperationException("Either BOF or EOF is True, or the current record has been deleted.");
			return _rs.Rows[_rs.Position];
		}
	}
}
