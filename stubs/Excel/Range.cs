/*
 * Stand-in for the Excel interop assembly (Microsoft.Office.Interop.Excel): a Range is a block of
 * cells on one sheet (rows R1..R2, columns C1..C2, 1-based). Values follow Excel: numbers are
 * stored as double, a string starting with "=" becomes a formula, Value2 gives dates as serial
 * numbers, and a single cell gives a scalar while a block gives a 1-based object[,].
 * Format settings are stored per cell as SpreadsheetML style attributes; colours are Excel colour
 * numbers (red + green * 256 + blue * 65536).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Office.Interop.Excel
{
	public class Range
	{
		internal readonly Worksheet Sheet;
		internal readonly int R1, C1, R2, C2;

		internal Range(Worksheet sheet, int r1, int c1, int r2, int c2)
		{
			if (r1 < 1 || c1 < 1 || r2 > _Worksheet.MaxRows || c2 > _Worksheet.MaxCols)
				throw new COMException("Exception from HRESULT: 0x800A03EC");
			Sheet = sheet; R1 = r1; C1 = c1; R2 = r2; C2 = c2;
		}

		private int Height { get { return R2 - R1 + 1; } }
		private int Width { get { return C2 - C1 + 1; } }
		private bool WholeRows { get { return C1 == 1 && C2 == _Worksheet.MaxCols; } }
		private bool WholeColumns { get { return R1 == 1 && R2 == _Worksheet.MaxRows; } }

		/// <summary>One cell, counted from this range's top-left cell (1-based); the column may be
		/// given as letters.</summary>
		public dynamic this[object RowIndex, object ColumnIndex]
		{
			get { return CellAt(RowIndex, ColumnIndex); }
			set { CellAt(RowIndex, ColumnIndex).Value2 = value; }
		}

		private Range CellAt(object row, object col)
		{
			int r = R1 + Convert.ToInt32(row) - 1;
			int c = C1 + (col is string letters ? _Worksheet.ColumnNumber(letters) : Convert.ToInt32(col)) - 1;
			return new Range(Sheet, r, c, r, c);
		}

		public int Column { get { return C1; } }
		public ResizeAccessor Resize { get { return new ResizeAccessor(this); } }
		public Range EntireRow { get { return new Range(Sheet, R1, 1, R2, _Worksheet.MaxCols); } }
		public Range EntireColumn { get { return new Range(Sheet, 1, C1, _Worksheet.MaxRows, C2); } }
		public Font Font { get { return new Font(this); } }
		public Interior Interior { get { return new Interior(this); } }
		public Borders Borders { get { return new Borders(this); } }

		public object Value2
		{
			get { return Read(true); }
			set { Write(value, false); }
		}

		public object get_Value(object RangeValueDataType = null) { return Read(false); }

		/// <summary>The formula of the top-left cell, or its value as text.</summary>
		public object Formula
		{
			get
			{
				Cell c = Sheet.GetCell(R1, C1, false);
				return c?.Formula ?? Convert.ToString(c?.Value, CultureInfo.InvariantCulture) ?? "";
			}
			set { Write(value, true); }
		}

		private object Read(bool serialDates)
		{
			Func<Cell, object> value = c => c == null ? null : c.Formula ?? (serialDates && c.Value is DateTime d ? d.ToOADate() : c.Value);
			if (Height == 1 && Width == 1)
				return value(Sheet.GetCell(R1, C1, false));
			var result = Array.CreateInstance(typeof(object), new[] { Height, Width }, new[] { 1, 1 });
			for (int r = R1; r <= R2; r++)
				for (int c = C1; c <= C2; c++)
					result.SetValue(value(Sheet.GetCell(r, c, false)), r - R1 + 1, c - C1 + 1);
			return result;
		}

		/// <summary>A 2-D array fills the block from its top-left cell; any other value goes into
		/// every cell. As a formula, relative references move along with each cell.</summary>
		private void Write(object value, bool shiftFormula)
		{
			if (value is Array arr && arr.Rank == 2)
			{
				int lb0 = arr.GetLowerBound(0), lb1 = arr.GetLowerBound(1);
				for (int i = 0; i < Math.Min(Height, arr.GetLength(0)); i++)
					for (int j = 0; j < Math.Min(Width, arr.GetLength(1)); j++)
						Put(Sheet.GetCell(R1 + i, C1 + j, true), arr.GetValue(lb0 + i, lb1 + j));
				return;
			}
			foreach (var (r, c, cell) in CellsIn(true))
				Put(cell, shiftFormula && value is string f ? Formulas.Shift(f, r - R1, c - C1) : value);
		}

		internal static void Put(Cell cell, object value, bool formulas = true)
		{
			cell.Value = null;
			cell.Formula = null;
			if (value == null || value is DBNull || value == Missing.Value || value as string == "")
				return;
			if (formulas && value is string s && s.Length > 1 && s[0] == '=')
				cell.Formula = s;
			else if (value is string || value is bool || value is DateTime)
				cell.Value = value;
			else if (value is IConvertible && Type.GetTypeCode(value.GetType()) >= TypeCode.SByte && Type.GetTypeCode(value.GetType()) <= TypeCode.Decimal)
				cell.Value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			else
				cell.Value = value.ToString();
		}

		/// <summary>The cells of the block; with create, missing ones are made, unless the block is
		/// whole rows or columns, where only cells in use are visited.</summary>
		internal IEnumerable<(int, int, Cell)> CellsIn(bool create)
		{
			if (create && (long)Height * Width <= 1 << 20)
			{
				for (int r = R1; r <= R2; r++)
					for (int c = C1; c <= C2; c++)
						yield return (r, c, Sheet.GetCell(r, c, true));
				yield break;
			}
			foreach (var kv in Sheet.CellMap.Where(kv => Contains(kv.Key.Row, kv.Key.Col)).ToList())
				yield return (kv.Key.Row, kv.Key.Col, kv.Value);
		}

		private bool Contains(int r, int c) { return r >= R1 && r <= R2 && c >= C1 && c <= C2; }

		internal string GetFormat(string key)
		{
			Cell c = Sheet.GetCell(R1, C1, false);
			return c != null && c.Format.TryGetValue(key, out string v) ? v : null;
		}

		internal void SetFormat(string key, string value)
		{
			foreach (var (r, c, cell) in CellsIn(true))
				cell.Format[key] = value;
		}

		public object NumberFormat
		{
			get { return GetFormat("NumberFormat:Format") ?? "General"; }
			set { SetFormat("NumberFormat:Format", Convert.ToString(value)); }
		}

		/// <summary>The number format in the notation of the current culture, e.g. "#.##0,00" or
		/// "TT.MM.JJJJ" under German.</summary>
		public object NumberFormatLocal
		{
			get { return Localize(Convert.ToString(NumberFormat), true); }
			set { NumberFormat = Localize(Convert.ToString(value), false); }
		}

		private static string Localize(string format, bool toLocal)
		{
			CultureInfo ci = CultureInfo.CurrentCulture;
			bool swap = ci.NumberFormat.NumberDecimalSeparator == ",", german = ci.TwoLetterISOLanguageName == "de";
			var sb = new StringBuilder();
			bool quoted = false;
			foreach (char ch in format)
			{
				char o = ch;
				if (ch == '"')
					quoted = !quoted;
				else if (!quoted)
				{
					if (swap && (ch == '.' || ch == ','))
						o = ch == '.' ? ',' : '.';
					else if (german)
						o = toLocal ? (ch == 'd' ? 't' : ch == 'y' ? 'j' : ch == 'D' ? 'T' : ch == 'Y' ? 'J' : ch)
							: (ch == 't' ? 'd' : ch == 'j' ? 'y' : ch == 'T' ? 'D' : ch == 'J' ? 'Y' : ch);
				}
				sb.Append(o);
			}
			return sb.ToString();
		}

		public object HorizontalAlignment
		{
			get { return Maps.Back(Maps.HAlign, GetFormat("Alignment:Horizontal")) ?? (int)XlHAlign.xlHAlignGeneral; }
			set { SetFormat("Alignment:Horizontal", Maps.To(Maps.HAlign, value)); }
		}

		public object VerticalAlignment
		{
			get { return Maps.Back(Maps.VAlign, GetFormat("Alignment:Vertical")) ?? (int)XlVAlign.xlVAlignBottom; }
			set { SetFormat("Alignment:Vertical", Maps.To(Maps.VAlign, value)); }
		}

		/// <summary>Width of the first column in characters (Excel's default 8.43).</summary>
		public object ColumnWidth
		{
			get { return Sheet.ColWidths.TryGetValue(C1, out double w) ? w : 8.43; }
			set { for (int c = C1; c <= C2; c++) Sheet.ColWidths[c] = Convert.ToDouble(value); }
		}

		/// <summary>Height of the first row in points (Excel's default 15).</summary>
		public object RowHeight
		{
			get { return Sheet.RowHeights.TryGetValue(R1, out double h) ? h : 15.0; }
			set { for (int r = R1; r <= R2; r++) Sheet.RowHeights[r] = Convert.ToDouble(value); }
		}

		/// <summary>Copies values, formulas, notes and formats onto Destination. A destination that
		/// is a whole multiple of this block is filled with repeats of it, otherwise the block is
		/// pasted once at its top-left cell. Relative references in formulas move with the cells.</summary>
		public object Copy(object Destination = null)
		{
			if (!(Destination is Range d))
				throw new COMException("Copy without a destination (clipboard) is not available.");
			int tilesDown = d.Height % Height == 0 ? d.Height / Height : 1;
			int tilesRight = d.Width % Width == 0 ? d.Width / Width : 1;
			var source = CellsIn(false).Select(t => (t.Item1 - R1, t.Item2 - C1, t.Item3.Clone())).ToList();
			var heights = WholeRows ? Enumerable.Range(R1, Height).Where(Sheet.RowHeights.ContainsKey).ToDictionary(r => r - R1, r => Sheet.RowHeights[r]) : null;
			var widths = WholeColumns ? Enumerable.Range(C1, Width).Where(Sheet.ColWidths.ContainsKey).ToDictionary(c => c - C1, c => Sheet.ColWidths[c]) : null;
			for (int i = 0; i < tilesDown; i++)
				for (int j = 0; j < tilesRight; j++)
				{
					int top = d.R1 + i * Height, left = d.C1 + j * Width;
					int bottom = Math.Min(top + Height - 1, _Worksheet.MaxRows), right = Math.Min(left + Width - 1, _Worksheet.MaxCols);
					foreach (var (r, c, cell) in new Range(d.Sheet, top, left, bottom, right).CellsIn(false))
						d.Sheet.CellMap.Remove((r, c));
					foreach (var (dr, dc, cell) in source)
						if (top + dr <= bottom && left + dc <= right)
						{
							Cell copy = cell.Clone();
							if (copy.Formula != null)
								copy.Formula = Formulas.Shift(copy.Formula, top - R1, left - C1);
							d.Sheet.CellMap[(top + dr, left + dc)] = copy;
						}
					foreach (var kv in heights ?? new Dictionary<int, double>())
						d.Sheet.RowHeights[top + kv.Key] = kv.Value;
					foreach (var kv in widths ?? new Dictionary<int, double>())
						d.Sheet.ColWidths[left + kv.Key] = kv.Value;
				}
			return true;
		}

		/// <summary>Inserts empty cells in place of this block and moves the cells there down or to
		/// the right; whole rows always move down and whole columns to the right.</summary>
		public object Insert(object Shift = null, object CopyOrigin = null)
		{
			bool down = WholeRows || !WholeColumns && !(Shift is XlInsertShiftDirection s && s == XlInsertShiftDirection.xlShiftToRight);
			if (down)
			{
				Sheet.MoveCells((r, c) => c >= C1 && c <= C2 && r >= R1 ? (r + Height, c) : (r, c));
				if (WholeRows)
					Sheet.RowHeights = _Worksheet.Shift(Sheet.RowHeights, R1, Height);
			}
			else
			{
				Sheet.MoveCells((r, c) => r >= R1 && r <= R2 && c >= C1 ? (r, c + Width) : (r, c));
				if (WholeColumns)
					Sheet.ColWidths = _Worksheet.Shift(Sheet.ColWidths, C1, Width);
			}
			return true;
		}

		/// <summary>Removes this block and moves the cells below up or those to the right left;
		/// whole rows always move up and whole columns to the left.</summary>
		public object Delete(object Shift = null)
		{
			bool up = WholeRows || !WholeColumns && !(Shift is XlDeleteShiftDirection s && s == XlDeleteShiftDirection.xlShiftToLeft);
			if (up)
			{
				Sheet.MoveCells((r, c) => c < C1 || c > C2 || r < R1 ? (r, c) : r <= R2 ? ((int, int)?)null : (r - Height, c));
				if (WholeRows)
					Sheet.RowHeights = _Worksheet.Shift(Sheet.RowHeights, R1, -Height);
			}
			else
			{
				Sheet.MoveCells((r, c) => r < R1 || r > R2 || c < C1 ? (r, c) : c <= C2 ? ((int, int)?)null : (r, c - Width));
				if (WholeColumns)
					Sheet.ColWidths = _Worksheet.Shift(Sheet.ColWidths, C1, -Width);
			}
			return true;
		}

		/// <summary>Sets the note of the top-left cell when Text is given; returns the note.</summary>
		public string NoteText(object Text = null, object Start = null, object Length = null)
		{
			if (Text is string text)
				Sheet.GetCell(R1, C1, true).Note = text.Length == 0 ? null : text;
			return Sheet.GetCell(R1, C1, false)?.Note ?? "";
		}

		/// <summary>Writes the recordset's rows from its current position, values only, starting
		/// at the top-left cell; returns the number of rows written.</summary>
		public int CopyFromRecordset(object Data, object MaxRows = null, object MaxColumns = null)
		{
			if (!(Data is ADODB.Recordset rs))
				throw new COMException("CopyFromRecordset method of Range class failed");
			int maxRows = MaxRows is int mr ? mr : int.MaxValue;
			int cols = Math.Min(rs.Fields.Count, MaxColumns is int mc ? mc : int.MaxValue);
			int n = 0;
			for (; !rs.EOF && n < maxRows; n++, rs.MoveNext())
				for (int j = 0; j < cols; j++)
					Put(Sheet.GetCell(R1 + n, C1 + j, true), rs.Fields[j].Value, false);
			return n;
		}

		public object Select()
		{
			Sheet.Activate();
			return true;
		}

		/// <summary>Clears values and formulas; notes and formats stay.</summary>
		public object ClearContents()
		{
			foreach (var (r, c, cell) in CellsIn(false))
			{
				cell.Value = null;
				cell.Formula = null;
			}
			return true;
		}
	}

	public class ResizeAccessor
	{
		private readonly Range _r;
		internal ResizeAccessor(Range r) { _r = r; }

		/// <summary>A block of the given size with the same top-left cell.</summary>
		public Range this[object RowSize, object ColumnSize]
		{
			get
			{
				int rows = RowSize == null || RowSize == Missing.Value ? _r.R2 - _r.R1 + 1 : Convert.ToInt32(RowSize);
				int cols = ColumnSize == null || ColumnSize == Missing.Value ? _r.C2 - _r.C1 + 1 : Convert.ToInt32(ColumnSize);
				if (rows < 1 || cols < 1)
					throw new COMException("Exception from HRESULT: 0x800A03EC");
				return new Range(_r.Sheet, _r.R1, _r.C1, _r.R1 + rows - 1, _r.C1 + cols - 1);
			}
		}
	}

	public class Font
	{
		private readonly Range _r;
		internal Font(Range r) { _r = r; }

		public object Name { get { return _r.GetFormat("Font:FontName"); } set { _r.SetFormat("Font:FontName", Convert.ToString(value)); } }
		public object Size
		{
			get { string s = _r.GetFormat("Font:Size"); return s == null ? (object)null : double.Parse(s, CultureInfo.InvariantCulture); }
			set { _r.SetFormat("Font:Size", Convert.ToDouble(value).ToString(CultureInfo.InvariantCulture)); }
		}
		public object Bold { get { return _r.GetFormat("Font:Bold") == "1"; } set { _r.SetFormat("Font:Bold", Convert.ToBoolean(value) ? "1" : "0"); } }
		public object Italic { get { return _r.GetFormat("Font:Italic") == "1"; } set { _r.SetFormat("Font:Italic", Convert.ToBoolean(value) ? "1" : "0"); } }
		public object Color { get { return Maps.FromHex(_r.GetFormat("Font:Color")); } set { _r.SetFormat("Font:Color", Maps.ToHex(value)); } }
		public object Underline
		{
			get { return Maps.Back(Maps.Underline, _r.GetFormat("Font:Underline")) ?? (int)XlUnderlineStyle.xlUnderlineStyleNone; }
			set { _r.SetFormat("Font:Underline", Maps.To(Maps.Underline, value)); }
		}
	}

	public class Interior
	{
		private readonly Range _r;
		internal Interior(Range r) { _r = r; }

		public object Color
		{
			get { return Maps.FromHex(_r.GetFormat("Interior:Color")); }
			set { _r.SetFormat("Interior:Color", Maps.ToHex(value)); _r.SetFormat("Interior:Pattern", "Solid"); }
		}
	}

	public class Borders
	{
		private readonly Range _r;
		internal Borders(Range r) { _r = r; }
		public Border this[XlBordersIndex Index] { get { return new Border(_r, Index); } }
	}

	/// <summary>One border of a block: an edge sets the cells along it, an inside border the lines
	/// between the cells, as in Excel.</summary>
	public class Border
	{
		private readonly Range _r;
		private readonly XlBordersIndex _index;
		internal Border(Range r, XlBordersIndex index) { _r = r; _index = index; }

		public object Color { get { return Maps.FromHex(Get("Color")); } set { Set("Color", Maps.ToHex(value)); } }
		public object LineStyle { get { return Maps.Back(Maps.LineStyle, Get("LineStyle")); } set { Set("LineStyle", Maps.To(Maps.LineStyle, value)); } }
		public object Weight { get { return Maps.Back(Maps.Weight, Get("Weight")); } set { Set("Weight", Maps.To(Maps.Weight, value)); } }

		private string Get(string attribute)
		{
			var t = Targets().FirstOrDefault();
			return t.Item1 != null && t.Item1.Format.TryGetValue("Border:" + t.Item2 + ":" + attribute, out string v) ? v : null;
		}

		private void Set(string attribute, string value)
		{
			foreach (var (cell, position) in Targets())
			{
				string prefix = "Border:" + position + ":";
				cell.Format[prefix + attribute] = value;
				if (!cell.Format.ContainsKey(prefix + "LineStyle"))
					cell.Format[prefix + "LineStyle"] = "Continuous";
			}
		}

		private IEnumerable<(Cell, string)> Targets()
		{
			foreach (var (r, c, cell) in _r.CellsIn(true))
				switch (_index)
				{
					case XlBordersIndex.xlEdgeLeft: if (c == _r.C1) yield return (cell, "Left"); break;
					case XlBordersIndex.xlEdgeRight: if (c == _r.C2) yield return (cell, "Right"); break;
					case XlBordersIndex.xlEdgeTop: if (r == _r.R1) yield return (cell, "Top"); break;
					case XlBordersIndex.xlEdgeBottom: if (r == _r.R2) yield return (cell, "Bottom"); break;
					case XlBordersIndex.xlInsideVertical:
						if (c > _r.C1) yield return (cell, "Left");
						if (c < _r.C2) yield return (cell, "Right");
						break;
					case XlBordersIndex.xlInsideHorizontal:
						if (r > _r.R1) yield return (cell, "Top");
						if (r < _r.R2) yield return (cell, "Bottom");
						break;
					case XlBordersIndex.xlDiagonalDown: yield return (cell, "DiagonalLeft"); break;
					case XlBordersIndex.xlDiagonalUp: yield return (cell, "DiagonalRight"); break;
				}
		}
	}

	/// <summary>Excel's constants and colour numbers as SpreadsheetML attribute values.</summary>
	internal static class Maps
	{
		internal static readonly Dictionary<int, string> HAlign = new Dictionary<int, string>
		{
			{ -4108, "Center" }, { 7, "CenterAcrossSelection" }, { -4117, "Distributed" }, { 5, "Fill" },
			{ 1, "Automatic" }, { -4130, "Justify" }, { -4131, "Left" }, { -4152, "Right" }
		};
		internal static readonly Dictionary<int, string> VAlign = new Dictionary<int, string>
		{
			{ -4107, "Bottom" }, { -4108, "Center" }, { -4117, "Distributed" }, { -4130, "Justify" }, { -4160, "Top" }
		};
		internal static readonly Dictionary<int, string> Underline = new Dictionary<int, string>
		{
			{ -4142, "None" }, { 2, "Single" }, { -4119, "Double" }, { 4, "SingleAccounting" }, { 5, "DoubleAccounting" }
		};
		internal static readonly Dictionary<int, string> LineStyle = new Dictionary<int, string>
		{
			{ 1, "Continuous" }, { -4115, "Dash" }, { 4, "DashDot" }, { 5, "DashDotDot" }, { -4118, "Dot" },
			{ -4119, "Double" }, { 13, "SlantDashDot" }, { -4142, "None" }
		};
		internal static readonly Dictionary<int, string> Weight = new Dictionary<int, string>
		{
			{ 1, "0" }, { 2, "1" }, { -4138, "2" }, { 4, "3" }
		};

		internal static string To(Dictionary<int, string> map, object value)
		{
			if (map.TryGetValue(Convert.ToInt32(value), out string s))
				return s;
			throw new COMException("Unable to set the property: value " + value + " is not allowed.");
		}

		internal static object Back(Dictionary<int, string> map, string value)
		{
			return value == null ? null : (object)map.First(kv => kv.Value == value).Key;
		}

		/// <summary>An Excel colour number (red + green * 256 + blue * 65536) as "#RRGGBB".</summary>
		internal static string ToHex(object color)
		{
			int v = Convert.ToInt32(color) & 0xFFFFFF;
			return string.Format("#{0:X2}{1:X2}{2:X2}", v & 0xFF, (v >> 8) & 0xFF, v >> 16);
		}

		internal static object FromHex(string hex)
		{
			if (hex == null)
				return null;
			int rgb = int.Parse(hex.TrimStart('#'), NumberStyles.HexNumber);
			return (rgb >> 16) | (rgb & 0xFF00) | ((rgb & 0xFF) << 16);
		}
	}
}
