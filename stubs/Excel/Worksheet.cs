/*
 * Stand-in for the Excel interop assembly (Microsoft.Office.Interop.Excel): worksheets and their
 * cell store. A sheet keeps only the cells that hold a value, formula, note or format.
 * Three ways of reaching Worksheet.Range are served: C# ws.Range[a, b] (the Range property returns
 * an accessor with an indexer), ws.get_Range(a, b), and late-bound InvokeMember("Range", GetProperty)
 * (the indexer of _Worksheet carries the name "Range" for reflection).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
	internal class Cell
	{
		public object Value;
		public string Formula;
		public string Note;
		/// <summary>Format settings keyed "Element:Attribute" with SpreadsheetML attribute values.</summary>
		public Dictionary<string, string> Format = new Dictionary<string, string>();

		public bool IsEmpty { get { return Value == null && Formula == null && Note == null && Format.Count == 0; } }

		public Cell Clone()
		{
			return new Cell { Value = Value, Formula = Formula, Note = Note, Format = new Dictionary<string, string>(Format) };
		}
	}

	public class _Worksheet
	{
		internal const int MaxRows = 1048576, MaxCols = 16384;
		internal readonly Workbook Book;
		internal Dictionary<(int Row, int Col), Cell> CellMap = new Dictionary<(int, int), Cell>();
		internal Dictionary<int, double> RowHeights = new Dictionary<int, double>();
		internal Dictionary<int, double> ColWidths = new Dictionary<int, double>();
		internal int SplitRow, SplitColumn;
		internal bool Frozen, Deleted;
		/// <summary>Marked as selected in a loaded file.</summary>
		internal bool SelectedInFile;
		private string _name;

		internal _Worksheet(Workbook book, string name)
		{
			Book = book;
			_name = name;
			PageSetup = new PageSetup();
		}

		/// <summary>Late-bound "Range" property with two arguments (reflection only).</summary>
		[IndexerName("Range")]
		public Range this[object Cell1, object Cell2] { get { return Span(Cell1, Cell2); } }

		public Range Cells { get { return new Range((Worksheet)this, 1, 1, MaxRows, MaxCols); } }
		public Application Application { get { return Book.App; } }
		public PageSetup PageSetup { get; private set; }
		public bool EnableCalculation { get; set; } = true;

		/// <summary>Names are unique in a workbook (ignoring case), 1 to 31 characters long and
		/// free of : \ / ? * [ ].</summary>
		public string Name
		{
			get { return _name; }
			set
			{
				if (string.IsNullOrEmpty(value) || value.Length > 31 || value.IndexOfAny(":\\/?*[]".ToCharArray()) >= 0)
					throw new COMException("The sheet name '" + value + "' is not valid.");
				if (Book.Worksheets.List.Any(ws => ws != this && string.Equals(ws.Name, value, StringComparison.OrdinalIgnoreCase)))
					throw new COMException("That name is already taken. Try a different one.");
				_name = value;
			}
		}

		/// <summary>The sheet after this one, or null for the last sheet.</summary>
		public object Next
		{
			get
			{
				var list = Book.Worksheets.List;
				int i = list.IndexOf((Worksheet)this);
				return i + 1 < list.Count ? list[i + 1] : null;
			}
		}

		/// <summary>The block from the first to the last cell in use; A1 on an empty sheet.</summary>
		public Range UsedRange
		{
			get
			{
				var used = CellMap.Where(kv => !kv.Value.IsEmpty).Select(kv => kv.Key).ToList();
				if (used.Count == 0)
					return new Range((Worksheet)this, 1, 1, 1, 1);
				return new Range((Worksheet)this, used.Min(k => k.Row), used.Min(k => k.Col), used.Max(k => k.Row), used.Max(k => k.Col));
			}
		}

		public void Activate()
		{
			CheckAlive();
			Book.Activate();
			Book.Active = (Worksheet)this;
		}

		/// <summary>Removes the sheet; the last sheet of a workbook cannot be deleted.</summary>
		public void Delete()
		{
			CheckAlive();
			var list = Book.Worksheets.List;
			if (list.Count == 1)
				throw new COMException("A workbook must contain at least one visible worksheet.");
			int i = list.IndexOf((Worksheet)this);
			list.RemoveAt(i);
			Deleted = true;
			if (Book.Active == this)
				Book.Active = list[Math.Min(i, list.Count - 1)];
		}

		/// <summary>Copies the sheet before Before or after After in the same workbook, or into a new
		/// workbook when neither is given; the copy becomes the active sheet.</summary>
		public void Copy(object Before = null, object After = null)
		{
			CheckAlive();
			Workbook target = Book;
			bool newBook = false;
			int pos;
			if (Before is Worksheet b)
				pos = (target = b.Book).Worksheets.IndexOf(b);
			else if (After is Worksheet a)
				pos = (target = a.Book).Worksheets.IndexOf(a) + 1;
			else
			{
				target = Application.Workbooks.Add(Missing.Value);
				pos = 1;
				newBook = true;
			}
			string name = _name;
			for (int n = 2; target.Worksheets.List.Any(ws => string.Equals(ws.Name, name, StringComparison.OrdinalIgnoreCase)); n++)
				name = _name + " (" + n + ")";
			Worksheet copy = target.Worksheets.AddNew(pos, name);
			copy.CellMap = CellMap.ToDictionary(kv => kv.Key, kv => kv.Value.Clone());
			copy.RowHeights = new Dictionary<int, double>(RowHeights);
			copy.ColWidths = new Dictionary<int, double>(ColWidths);
			copy.PageSetup = PageSetup.Clone();
			copy.SplitRow = SplitRow; copy.SplitColumn = SplitColumn; copy.Frozen = Frozen;
			if (newBook)
				target.Worksheets.List[0].Delete();
			copy.Activate();
		}

		internal Range Span(object Cell1, object Cell2)
		{
			CheckAlive();
			Range a = ToRange(Cell1);
			if (Cell2 == null || Cell2 == Missing.Value)
				return a;
			Range b = ToRange(Cell2);
			return new Range((Worksheet)this, Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2));
		}

		private Range ToRange(object cell)
		{
			if (cell is Range r)
			{
				if (r.Sheet != this)
					throw new COMException("The range belongs to another sheet.");
				return r;
			}
			if (cell is string s)
				return ParseAddress(s);
			throw new COMException("Exception from HRESULT: 0x800A03EC");
		}

		private static readonly Regex CellRef = new Regex(@"^\$?([A-Za-z]{1,3})\$?([0-9]{1,7})$");

		/// <summary>An A1 address such as "C7", "$AB$3" or "A1:B4".</summary>
		internal Range ParseAddress(string address)
		{
			string[] parts = address.Trim().Split(':');
			if (parts.Length > 2)
				throw new COMException("Exception from HRESULT: 0x800A03EC");
			var corners = parts.Select(p =>
			{
				Match m = CellRef.Match(p);
				int col = m.Success ? ColumnNumber(m.Groups[1].Value) : 0, row = m.Success ? int.Parse(m.Groups[2].Value) : 0;
				if (row < 1 || row > MaxRows || col < 1 || col > MaxCols)
					throw new COMException("Exception from HRESULT: 0x800A03EC");
				return (row, col);
			}).ToList();
			var last = corners[corners.Count - 1];
			return new Range((Worksheet)this, Math.Min(corners[0].row, last.row), Math.Min(corners[0].col, last.col),
				Math.Max(corners[0].row, last.row), Math.Max(corners[0].col, last.col));
		}

		internal static int ColumnNumber(string letters)
		{
			int n = 0;
			foreach (char ch in letters.ToUpperInvariant())
				n = n * 26 + (ch - 'A' + 1);
			return n;
		}

		internal static string ColumnLetters(int col)
		{
			string s = "";
			for (; col > 0; col = (col - 1) / 26)
				s = (char)('A' + (col - 1) % 26) + s;
			return s;
		}

		internal Cell GetCell(int row, int col, bool create)
		{
			if (!CellMap.TryGetValue((row, col), out Cell c) && create)
				CellMap[(row, col)] = c = new Cell();
			return c;
		}

		/// <summary>Moves every cell to the place map gives it; null drops the cell. Cells moved off
		/// the sheet are dropped too.</summary>
		internal void MoveCells(Func<int, int, (int, int)?> map)
		{
			var moved = new Dictionary<(int, int), Cell>();
			foreach (var kv in CellMap)
			{
				var to = map(kv.Key.Row, kv.Key.Col);
				if (to.HasValue && to.Value.Item1 <= MaxRows && to.Value.Item2 <= MaxCols)
					moved[to.Value] = kv.Value;
			}
			CellMap = moved;
		}

		/// <summary>Shifts row heights or column widths from index from on by delta; with delta
		/// negative the indexes from .. from-delta-1 are removed.</summary>
		internal static Dictionary<int, double> Shift(Dictionary<int, double> sizes, int from, int delta)
		{
			var result = new Dictionary<int, double>();
			foreach (var kv in sizes)
			{
				if (kv.Key < from)
					result[kv.Key] = kv.Value;
				else if (delta > 0 || kv.Key >= from - delta)
					result[kv.Key + delta] = kv.Value;
			}
			return result;
		}

		internal void CheckAlive()
		{
			Book.CheckOpen();
			if (Deleted)
				throw new InvalidComObjectException("The worksheet has been deleted.");
		}
	}

	public class Worksheet : _Worksheet
	{
		internal Worksheet(Workbook book, string name) : base(book, name) { }

		public Range get_Range(object Cell1, object Cell2 = null) { return Span(Cell1, Cell2); }

		/// <summary>C# form ws.Range[Cell1, Cell2].</summary>
		public RangeAccessor Range { get { return new RangeAccessor(this); } }
	}

	public class RangeAccessor
	{
		private readonly Worksheet _ws;
		internal RangeAccessor(Worksheet ws) { _ws = ws; }
		public Range this[object Cell1, object Cell2 = null] { get { return _ws.Span(Cell1, Cell2); } }
	}

	public class PageSetup
	{
		public string LeftHeader { get; set; } = "";
		public string CenterHeader { get; set; } = "";
		public string RightHeader { get; set; } = "";

		internal PageSetup Clone() { return (PageSetup)MemberwiseClone(); }
	}
}
