/*
 * Stand-in for the Excel interop assembly (Microsoft.Office.Interop.Excel): reads and writes
 * workbooks as SpreadsheetML 2003 ("XML Spreadsheet 2003"), a plain XML format that Excel and
 * LibreOffice open. Kept: sheets, values, formulas (stored in the file in R1C1 notation, as the
 * format requires), notes, cell styles (font, fill, borders, alignment, number format), column
 * widths, row heights, frozen panes, page headers and the active sheet.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Excel
{
	internal static class SpreadsheetMl
	{
		private static readonly XNamespace Ss = "urn:schemas-microsoft-com:office:spreadsheet";
		private static readonly XNamespace X = "urn:schemas-microsoft-com:office:excel";
		private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		private static readonly string[] StyleOrder = { "Alignment", "Borders", "Font", "Interior", "NumberFormat" };

		internal static void Save(Workbook wb, string path)
		{
			var styles = new Dictionary<string, (string Id, Dictionary<string, string> Format)>();
			var sheets = wb.Worksheets.List.Select(ws => SheetElement(ws, ws == wb.Active, styles)).ToList();
			var root = new XElement(Ss + "Workbook",
				new XAttribute(XNamespace.Xmlns + "ss", Ss.NamespaceName),
				new XAttribute(XNamespace.Xmlns + "o", "urn:schemas-microsoft-com:office:office"),
				new XAttribute(XNamespace.Xmlns + "x", X.NamespaceName),
				new XAttribute("xmlns", Ss.NamespaceName),
				new XAttribute(XNamespace.Xmlns + "html", "http://www.w3.org/TR/REC-html40"),
				new XElement(X + "ExcelWorkbook", new XElement(X + "ActiveSheet", wb.Worksheets.List.IndexOf(wb.Active))),
				new XElement(Ss + "Styles", styles.Values.Select(s => StyleElement(s.Id, s.Format))),
				sheets);
			var doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
				new XProcessingInstruction("mso-application", "progid=\"Excel.Sheet\""), root);
			doc.Save(path);
		}

		private static XElement StyleElement(string id, Dictionary<string, string> format)
		{
			var style = new XElement(Ss + "Style", new XAttribute(Ss + "ID", id));
			var byElement = format.GroupBy(kv => kv.Key.Split(':')[0]).OrderBy(g => Array.IndexOf(StyleOrder, g.Key));
			foreach (var g in byElement)
			{
				if (g.Key == "Border")
					style.Add(new XElement(Ss + "Borders", g.GroupBy(kv => kv.Key.Split(':')[1]).Select(b =>
						new XElement(Ss + "Border", new XAttribute(Ss + "Position", b.Key),
							b.Select(kv => new XAttribute(Ss + kv.Key.Split(':')[2], kv.Value))))));
				else
					style.Add(new XElement(Ss + g.Key, g.Select(kv => new XAttribute(Ss + kv.Key.Split(':')[1], kv.Value))));
			}
			return style;
		}

		private static XElement SheetElement(Worksheet ws, bool active, Dictionary<string, (string, Dictionary<string, string>)> styles)
		{
			var table = new XElement(Ss + "Table");
			// Widths are held in character units and turned into points with a fixed 7 pixels per
			// character plus 5 of padding at 0.75 point per pixel, so 10 gives (70+5)×0.75 = 56.25
			// and Load turns it back into (56.25/0.75−5)/7 = 10. Excel instead takes the pixel
			// size from the workbook's default font.
			foreach (var w in ws.ColWidths.OrderBy(kv => kv.Key))
				table.Add(new XElement(Ss + "Column", new XAttribute(Ss + "Index", w.Key),
					new XAttribute(Ss + "Width", ((w.Value * 7 + 5) * 0.75).ToString(Inv))));
			foreach (int r in ws.CellMap.Keys.Select(k => k.Row).Concat(ws.RowHeights.Keys).Distinct().OrderBy(r => r))
			{
				var row = new XElement(Ss + "Row", new XAttribute(Ss + "Index", r));
				if (ws.RowHeights.TryGetValue(r, out double h))
					row.Add(new XAttribute(Ss + "CustomHeight", 1), new XAttribute(Ss + "Height", h.ToString(Inv)));
				foreach (var kv in ws.CellMap.Where(kv => kv.Key.Row == r).OrderBy(kv => kv.Key.Col))
					row.Add(CellElement(kv.Value, r, kv.Key.Col, styles));
				table.Add(row);
			}
			var options = new XElement(X + "WorksheetOptions");
			string header = string.Concat(new[] { ("&L", ws.PageSetup.LeftHeader), ("&C", ws.PageSetup.CenterHeader), ("&R", ws.PageSetup.RightHeader) }
				.Where(p => !string.IsNullOrEmpty(p.Item2)).Select(p => p.Item1 + p.Item2));
			if (header.Length > 0)
				options.Add(new XElement(X + "PageSetup", new XElement(X + "Header", new XAttribute(X + "Data", header))));
			if (active)
				options.Add(new XElement(X + "Selected"));
			if (ws.Frozen)
				options.Add(new XElement(X + "FreezePanes"), new XElement(X + "FrozenNoSplit"));
			if (ws.SplitRow > 0)
				options.Add(new XElement(X + "SplitHorizontal", ws.SplitRow), new XElement(X + "TopRowBottomPane", ws.SplitRow));
			if (ws.SplitColumn > 0)
				options.Add(new XElement(X + "SplitVertical", ws.SplitColumn), new XElement(X + "LeftColumnRightPane", ws.SplitColumn));
			return new XElement(Ss + "Worksheet", new XAttribute(Ss + "Name", ws.Name), table, options);
		}

		private static XElement CellElement(Cell cell, int row, int col, Dictionary<string, (string Id, Dictionary<string, string>)> styles)
		{
			var e = new XElement(Ss + "Cell", new XAttribute(Ss + "Index", col));
			if (cell.Format.Count > 0)
			{
				string key = string.Join("|", cell.Format.OrderBy(kv => kv.Key, StringComparer.Ordinal).Select(kv => kv.Key + "=" + kv.Value));
				if (!styles.TryGetValue(key, out var style))
					styles[key] = style = ("s" + (styles.Count + 21), cell.Format);
				e.Add(new XAttribute(Ss + "StyleID", style.Id));
			}
			if (cell.Formula != null)
				e.Add(new XAttribute(Ss + "Formula", Formulas.ToR1C1(cell.Formula, row, col)));
			else if (cell.Value != null)
			{
				object v = cell.Value;
				string type = v is double ? "Number" : v is bool ? "Boolean" : v is DateTime ? "DateTime" : "String";
				string text = v is double d ? d.ToString("R", Inv) : v is bool b ? (b ? "1" : "0")
					: v is DateTime dt ? dt.ToString("yyyy-MM-ddTHH:mm:ss.fff", Inv) : v.ToString();
				e.Add(new XElement(Ss + "Data", new XAttribute(Ss + "Type", type), text));
			}
			if (cell.Note != null)
				e.Add(new XElement(Ss + "Comment", new XElement(Ss + "Data", cell.Note)));
			return e;
		}

		/// <summary>Fills an empty workbook from a SpreadsheetML file; any other file is rejected.</summary>
		internal static void Load(Workbook wb, string path)
		{
			XDocument doc;
			try
			{
				doc = XDocument.Load(path);
			}
			catch (XmlException)
			{
				doc = null;
			}
			if (doc?.Root?.Name != Ss + "Workbook")
				throw new COMException("The file format of '" + path + "' is not valid (only XML Spreadsheet 2003 files can be read).");
			var styles = new Dictionary<string, Dictionary<string, string>>();
			foreach (XElement s in doc.Root.Elements(Ss + "Styles").Elements(Ss + "Style"))
			{
				var format = new Dictionary<string, string>();
				foreach (XElement part in s.Elements())
				{
					if (part.Name.LocalName == "Borders")
						foreach (XElement b in part.Elements(Ss + "Border"))
							foreach (XAttribute a in b.Attributes().Where(a => a.Name.Namespace == Ss && a.Name.LocalName != "Position"))
								format["Border:" + (string)b.Attribute(Ss + "Position") + ":" + a.Name.LocalName] = a.Value;
					else
						foreach (XAttribute a in part.Attributes().Where(a => a.Name.Namespace == Ss))
							format[part.Name.LocalName + ":" + a.Name.LocalName] = a.Value;
				}
				styles[(string)s.Attribute(Ss + "ID")] = format;
			}
			foreach (XElement e in doc.Root.Elements(Ss + "Worksheet"))
				LoadSheet(wb.Worksheets.AddNew(wb.Worksheets.Count, (string)e.Attribute(Ss + "Name")), e, styles);
			if (wb.Worksheets.Count == 0)
				throw new COMException("The file '" + path + "' contains no worksheet.");
			int active = (int?)doc.Root.Element(X + "ExcelWorkbook")?.Element(X + "ActiveSheet") ?? -1;
			int selected = wb.Worksheets.List.FindIndex(ws => ws.SelectedInFile);
			wb.Active = wb.Worksheets.List[active >= 0 && active < wb.Worksheets.Count ? active : Math.Max(selected, 0)];
		}

		private static void LoadSheet(Worksheet ws, XElement e, Dictionary<string, Dictionary<string, string>> styles)
		{
			XElement table = e.Element(Ss + "Table");
			int col = 0, row = 0;
			foreach (XElement c in table?.Elements(Ss + "Column") ?? Enumerable.Empty<XElement>())
			{
				col = (int?)c.Attribute(Ss + "Index") ?? col + 1;
				int span = (int?)c.Attribute(Ss + "Span") ?? 0;
				double? width = (double?)c.Attribute(Ss + "Width");
				for (int i = col; i <= col + span && width.HasValue; i++)
					ws.ColWidths[i] = Math.Round((width.Value / 0.75 - 5) / 7, 2);
				col += span;
			}
			foreach (XElement r in table?.Elements(Ss + "Row") ?? Enumerable.Empty<XElement>())
			{
				row = (int?)r.Attribute(Ss + "Index") ?? row + 1;
				if (r.Attribute(Ss + "Height") != null)
					ws.RowHeights[row] = (double)r.Attribute(Ss + "Height");
				col = 0;
				foreach (XElement c in r.Elements(Ss + "Cell"))
				{
					col = (int?)c.Attribute(Ss + "Index") ?? col + 1;
					Cell cell = ws.GetCell(row, col, true);
					if (styles.TryGetValue((string)c.Attribute(Ss + "StyleID") ?? "", out var format))
						cell.Format = new Dictionary<string, string>(format);
					string formula = (string)c.Attribute(Ss + "Formula");
					XElement data = c.Element(Ss + "Data");
					// The formula takes precedence over the Data element, so the result cached in
					// the file is not read into Value.
					if (formula != null)
						cell.Formula = Formulas.FromR1C1(formula, row, col);
					else if (data != null)
						cell.Value = ReadValue((string)data.Attribute(Ss + "Type"), data.Value);
					string note = c.Element(Ss + "Comment")?.Element(Ss + "Data")?.Value;
					if (!string.IsNullOrEmpty(note))
						cell.Note = note;
					// MergeAcross only moves the column count past the covered cells. The merge
					// itself is not kept, unlike Excel, which opens it as a merged range.
					col += (int?)c.Attribute(Ss + "MergeAcross") ?? 0;
				}
			}
			XElement options = e.Element(X + "WorksheetOptions");
			if (options == null)
				return;
			ws.SelectedInFile = options.Element(X + "Selected") != null;
			ws.Frozen = options.Element(X + "FreezePanes") != null;
			ws.SplitRow = (int?)options.Element(X + "SplitHorizontal") ?? 0;
			ws.SplitColumn = (int?)options.Element(X + "SplitVertical") ?? 0;
			string header = (string)options.Element(X + "PageSetup")?.Element(X + "Header")?.Attribute(X + "Data") ?? "";
			// Only the &L, &C and &R sections are read, and a section's text ends at any other &
			// code except &&. Text after a code such as &P is therefore lost, whereas Excel keeps
			// such codes in its header strings.
			foreach (Match m in Regex.Matches(header, "&([LCR])((?:[^&]|&&)*)"))
			{
				if (m.Groups[1].Value == "L") ws.PageSetup.LeftHeader = m.Groups[2].Value;
				else if (m.Groups[1].Value == "C") ws.PageSetup.CenterHeader = m.Groups[2].Value;
				else ws.PageSetup.RightHeader = m.Groups[2].Value;
			}
		}

		private static object ReadValue(string type, string text)
		{
			switch (type)
			{
				case "Number": return double.Parse(text, Inv);
				case "Boolean": return text.Trim() == "1";
				case "DateTime": return DateTime.Parse(text, Inv);
				default: return text.Length == 0 ? null : text;
			}
		}
	}

	/// <summary>Cell references in formulas: moving relative A1 references and converting between
	/// A1 and R1C1 notation. Text in double quotes is left alone.</summary>
	internal static class Formulas
	{
		private static readonly Regex A1 = new Regex(@"(?<![A-Za-z0-9_.])(\$?)([A-Za-z]{1,3})(\$?)([0-9]{1,7})(?![A-Za-z0-9_(.!])");
		private static readonly Regex R1C1 = new Regex(@"(?<![A-Za-z0-9_.])R(\[-?[0-9]+\]|[0-9]+)?C(\[-?[0-9]+\]|[0-9]+)?(?![A-Za-z0-9_(.!])");

		private static string OutsideQuotes(string formula, Regex re, MatchEvaluator evaluate)
		{
			string[] parts = formula.Split('"');
			for (int i = 0; i < parts.Length; i += 2)
				parts[i] = re.Replace(parts[i], evaluate);
			return string.Join("\"", parts);
		}

		internal static string Shift(string formula, int rows, int cols)
		{
			// Only single-cell references with a row number are moved, so whole-column or
			// whole-row references such as A:A or 1:1 stay as they are, unlike in Excel.
			if (!formula.StartsWith("=") || rows == 0 && cols == 0)
				return formula;
			return OutsideQuotes(formula, A1, m =>
			{
				int col = _Worksheet.ColumnNumber(m.Groups[2].Value) + (m.Groups[1].Value == "" ? cols : 0);
				int row = int.Parse(m.Groups[4].Value) + (m.Groups[3].Value == "" ? rows : 0);
				if (row < 1 || row > _Worksheet.MaxRows || col < 1 || col > _Worksheet.MaxCols)
					return "#REF!";
				return m.Groups[1].Value + _Worksheet.ColumnLetters(col) + m.Groups[3].Value + row;
			});
		}

		internal static string ToR1C1(string formula, int row, int col)
		{
			Func<bool, int, int, string> part = (abs, n, here) => abs ? n.ToString() : n == here ? "" : "[" + (n - here) + "]";
			return OutsideQuotes(formula, A1, m => "R" + part(m.Groups[3].Value == "$", int.Parse(m.Groups[4].Value), row)
				+ "C" + part(m.Groups[1].Value == "$", _Worksheet.ColumnNumber(m.Groups[2].Value), col));
		}

		internal static string FromR1C1(string formula, int row, int col)
		{
			Func<string, int, (string, int)> part = (g, here) => g == "" ? ("", here)
				: g[0] == '[' ? ("", here + int.Parse(g.Trim('[', ']'))) : ("$", int.Parse(g));
			return OutsideQuotes(formula, R1C1, m =>
			{
				var (rAbs, r) = part(m.Groups[1].Value, row);
				var (cAbs, c) = part(m.Groups[2].Value, col);
				return cAbs + _Worksheet.ColumnLetters(c) + rAbs + r;
			});
		}
	}
}
