/*
 * The jobs of ExcelClass (part 003), one test per group, run against the Excel stand-in. Each test
 * works on a fresh workbook saved in its own temporary directory and reads the result back through
 * ExcelClass, or through the Range members a caller of the library would use.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using De.Torderel.CPWS.Framework.Utils;
using De.Torderel.CPWS.Framework.XLS;
using Microsoft.Office.Interop.Excel;
using Xunit;

namespace Tests.Excel
{
	/// <summary>
	/// xUnit builds a new instance for each test and calls Dispose after it. CloseExcel and the
	/// recursive directory delete therefore run after every test, including failed ones.
	/// </summary>
	public class ExcelClassTests : IDisposable
	{
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "ExcelClassTests_" + Guid.NewGuid().ToString("N"));
		private readonly ExcelClass _xl = new ExcelClass();
		private readonly Workbook _wb;
		private readonly Worksheet _ws;

		public ExcelClassTests()
		{
			_wb = _xl.CreateWorkbook(_dir, "book.xls");
			_ws = _xl.GetWorksheet(_wb, "Sheet1");
		}

		public void Dispose()
		{
			_xl.CloseExcel();
			_xl.Dispose();
			Directory.Delete(_dir, true);
		}

		/// <summary>
		/// The library's ErrMsg becomes the assertion message, so a failing call shows the
		/// library's own error.
		/// </summary>
		private static void Ok(Result result) { Assert.True(result.OpSucceeded, result.ErrMsg); }

		private string[,] Read(int rowStart, int rowEnd, string colStart, string colEnd)
		{
			return _xl.GetCellData(_ws, rowStart, rowEnd, colStart, colEnd);
		}

		/// <summary>
		/// Closes the workbook with saving and opens the file again. Later assertions then check
		/// what was written to disk, found by the name of the original sheet.
		/// </summary>
		private Worksheet SaveAndReopen()
		{
			Ok(_xl.CloseWorkbook(_wb, true));
			Workbook wb = _xl.OpenWorkbook(Path.Combine(_dir, "book.xls"));
			return _xl.GetWorksheet(wb, _ws.Name);
		}

		[Fact]
		public void WorkbookIsCreatedSavedAndOpenedAgain()
		{
			Assert.True(File.Exists(Path.Combine(_dir, "book.xls")));
			// Creating a workbook whose file already exists gives null.
			Assert.Null(_xl.CreateWorkbook(_dir, "book.xls"));
			Ok(_xl.InsertDataDirect(_ws, 42, 1, "A"));
			Ok(_xl.InsertData(_ws, "text", 1, "B"));
			Ok(_xl.InsertFormula(_ws, "=A1*2", 1, 1, "C", "C"));
			Ok(_xl.SaveWorkbook(_wb));
			Ok(_xl.SaveWorkbookAs(_wb, _dir, "copy.xls"));

			Worksheet ws = SaveAndReopen();
			// A formula cell reads back as its formula text, not as its computed value.
			Assert.Equal(new[,] { { "42", "text", "=A1*2" } }, _xl.GetCellData(ws, 1, 1, "A", "C"));
			Assert.True(File.Exists(Path.Combine(_dir, "copy.xls")));
			// A missing file gives null, while a file that is not a workbook throws XLSException.
			Assert.Null(_xl.OpenWorkbook(Path.Combine(_dir, "missing.xls")));
			File.WriteAllText(Path.Combine(_dir, "plain.xls"), "not a spreadsheet");
			Assert.Throws<XLSException>(() => _xl.OpenWorkbook(Path.Combine(_dir, "plain.xls")));
		}

		[Fact]
		public void WorksheetsAreAddedFoundRenamedCopiedAndDeleted()
		{
			Worksheet data = _xl.CreateWorksheet(_wb, "Data");
			Ok(_xl.InsertData(_ws, "kept", 1, 1));
			Ok(_xl.InsertData(data, "copied", 1, 1));
			Worksheet last = _xl.CreateWorksheet(_wb, "Last", data, false);
			Ok(_xl.CopyWorksheet(data, "Copy", data));
			Ok(_xl.RenameWorksheet(_wb, "Sheet1", "First"));
			// The order shows where each call places its sheet. Data goes in front of Sheet1, Last
			// goes right after Data, and Copy goes right after Data, ahead of Last.
			Assert.Equal(new[] { "Data", "Copy", "Last", "First" }, _wb.Worksheets.Cast<Worksheet>().Select(ws => ws.Name));

			Ok(_xl.DeleteWorksheet(last));
			Assert.Null(_xl.GetWorksheet(_wb, "Last"));
			Assert.Equal("copied", _xl.GetCellData(_xl.GetWorksheet(_wb, "Copy"), 1, 1));
			Assert.Equal("kept", _xl.GetCellData(_xl.GetWorksheet(_wb, "First"), 1, 1));
			// Sheet names clash regardless of case, so "data" throws because of "Data".
			Assert.Throws<XLSException>(() => _xl.CreateWorksheet(_wb, "data"));
			// A colon is not allowed in a sheet name; the rename reports failure instead of
			// throwing.
			Assert.False(_xl.RenameWorksheet(data, "Co:py").OpSucceeded);
		}

		[Fact]
		public void DataIsWrittenFromTablesRowsAndArrays()
		{
			var table = new DataTable();
			table.Columns.Add("Id", typeof(int));
			table.Columns.Add("Name", typeof(string));
			table.Rows.Add(1, "a");
			table.Rows.Add(2, "b");

			// Column numbers count from 1, so 2 is B. Header row 2 and data rows 3–4 come from the
			// table, row 6 from Select, row 7 from the single row, row 8 from the array, and row 5
			// stays empty.
			Ok(_xl.InsertDataWithColumnHeader(_ws, table, 2, "B"));
			Ok(_xl.InsertData(_ws, table.Select("Id = 2"), 6, 2));
			Ok(_xl.InsertData(_ws, table.Rows[0], 7, "B"));
			Ok(_xl.InsertData(_ws, new[,] { { "x", "y" } }, 8, 2));
			Assert.Equal(new[,]
			{
				{ null, "Id", "Name", null }, { null, "1", "a", null }, { null, "2", "b", null }, { null, null, null, null },
				{ null, "2", "b", null }, { null, "1", "a", null }, { null, "x", "y", null }
			}, Read(2, 8, "A", "D"));
			// "1" is not a column letter, so the insert fails.
			Assert.False(_xl.InsertData(_ws, table, 1, "1").OpSucceeded);
		}

		[Fact]
		public void NotesAndFormulasAreWritten()
		{
			Ok(_xl.InsertData(_ws, new[,] { { "1" }, { "2" }, { "3" } }, 1, 1));
			// The relative reference shifts with each row: B1 gets =A1*2, B2 gets =A2*2, B3 gets
			// =A3*2.
			Ok(_xl.InsertFormula(_ws, "=A1*2", 1, 3, 2, 2));
			Ok(_xl.InsertFormulaSum(_ws, 1, 3, "B", "B", 4, "B", false));
			Ok(_xl.InsertComment(_ws, "checked", 4, "B"));

			Worksheet ws = SaveAndReopen();
			Assert.Equal(new[,] { { "=A1*2" }, { "=A2*2" }, { "=A3*2" }, { "=Sum(B1:B3)" } }, _xl.GetCellData(ws, 1, 4, "B", "B"));
			Assert.Equal("checked", ((Range)ws.Cells[4, 2]).NoteText());
		}

		[Fact]
		public void RowsColumnsAndCellsAreInsertedAndDeleted()
		{
			Ok(_xl.InsertData(_ws, new[,] { { "a1", "b1", "c1" }, { "a2", "b2", "c2" }, { "a3", "b3", "c3" } }, 1, 1));
			Ok(_xl.InsertRow(_ws, 1, 1, false));
			Ok(_xl.InsertColumn(_ws, "A", 1, true));
			// The new row lands below row 1 and the new column in front of A, as this grid shows.
			Assert.Equal(new[,]
			{
				{ null, "a1", "b1", "c1" }, { null, null, null, null }, { null, "a2", "b2", "c2" }, { null, "a3", "b3", "c3" }
			}, Read(1, 4, "A", "D"));

			Ok(_xl.DeleteRow(_ws, 2, 2));
			Ok(_xl.DeleteColumn(_ws, "A", "A"));
			Ok(_xl.InsertCells(_ws, 1, 1, "A", "A", true));
			Ok(_xl.DeleteCells(_ws, 1, "B", false));
			Ok(_xl.DeleteCells(_ws, 1, 1, 1, 1, true));
			// Traced: deleting row 2 and column A restores the 3×3 block. The inserted cell pushes
			// column A down one, deleting B1 pulls c1 left, and deleting A1 pulls column A back
			// up. Row 1 ends as a1, c1 and row 4 ends empty.
			Assert.Equal(new[,]
			{
				{ "a1", "c1", null }, { "a2", "b2", "c2" }, { "a3", "b3", "c3" }, { null, null, null }
			}, Read(1, 4, "A", "C"));
		}

		[Fact]
		public void RowsColumnsAndCellsAreCopied()
		{
			Ok(_xl.InsertData(_ws, new[,] { { "a1", "b1" }, { "a2", "b2" } }, 1, 1));
			Ok(_xl.CopyRow(_ws, 1, 2, 4));
			Ok(_xl.CopyColumn(_ws, "A", "A", "D"));
			Ok(_xl.CopyCells(_ws, 1, "B", 7, "B"));
			// The column copy runs after the row copy, so column D also carries the copied rows 4
			// and 5.
			Assert.Equal(new[,]
			{
				{ "a1", "b1", null, "a1" }, { "a2", "b2", null, "a2" }, { null, null, null, null }, { "a1", "b1", null, "a1" },
				{ "a2", "b2", null, "a2" }, { null, null, null, null }, { null, "b1", null, null }
			}, Read(1, 7, "A", "D"));
		}

		[Fact]
		public void ValuesAreReadBack()
		{
			Ok(_xl.InsertData(_ws, new[,] { { "x", "1" }, { "y", "2" } }, 2, 2));
			// The used range starts at B2, so only the filled 2×2 block comes back, without empty
			// leading rows or columns.
			Assert.Equal(new[,] { { "x", "1" }, { "y", "2" } }, _xl.GetUsedRangeData(_ws));
			Worksheet one = _xl.CreateWorksheet(_wb, "One");
			Ok(_xl.InsertDataDirect(one, 5, 3, 3));
			Assert.Equal(new[,] { { "5" } }, _xl.GetUsedRangeData(one));
			// Reversed bounds, rows 3 to 2 and columns C to B, give the same block as the ordered
			// ones.
			Assert.Equal(new[,] { { "x", "1" }, { "y", "2" } }, Read(3, 2, "C", "B"));
			Assert.Equal("y", _xl.GetCellData(_ws, 3, "B"));
			Assert.Null(_xl.GetCellData(_ws, 1, 1));
			Assert.Equal("AB", _xl.GetColumnName(27));
			// GetColumnIndex counts from zero. AB is 1·26 + 2 = 28 when counting from one, so it
			// gives 27, and AAA gives 703 − 1 = 702.
			Assert.Equal(27, _xl.GetColumnIndex("AB"));
			Assert.Equal(new[] { 702, 16383 }, new[] { _xl.GetColumnIndex("AAA"), _xl.GetColumnIndex(_xl.GetColumnName(16383)) });
			// Rows count from 1, so row 0 throws.
			Assert.Throws<XLSException>(() => _xl.GetCellData(_ws, 0, 1));
		}

		[Fact]
		public void FormattingIsSavedWithTheWorkbook()
		{
			Ok(_xl.SetFont(_ws, 1, 2, "A", "B", "Arial", 12, true, false, Color.Red));
			Ok(_xl.SetBackgroundColor(_ws, 1, 1, 1, 1, Color.Blue));
			Ok(_xl.SetFrame(_ws, 1, 2, 1, 2, XlBordersIndex.xlEdgeBottom, Color.Black, XlLineStyle.xlContinuous, XlBorderWeight.xlThin));
			Ok(_xl.FormatInteger(_ws, 1, 2, "A", "A"));
			Ok(_xl.SetHorizontalAlignment(_ws, 2, 2, "B", "B", XlHAlign.xlHAlignRight));
			Ok(_xl.SetColumnWidth(_ws, "A", "B", 20));
			_xl.CreateWorksheet(_wb, "Other");
			Ok(_xl.FreezePanes(_ws, 1, 0));
			Ok(_xl.SetHeaderTextCenter(_ws, "Report"));

			Worksheet ws = SaveAndReopen();
			Range a1 = ws.Cells[1, 1], a2 = ws.Cells[2, 1], b2 = ws.Cells[2, 2];
			// Excel stores colors with blue in the high byte, so Color.Red reads back as 0x0000FF
			// and Color.Blue as 0xFF0000.
			Assert.Equal(new object[] { "Arial", 12.0, true, false, 0x0000FF }, new[] { b2.Font.Name, b2.Font.Size, b2.Font.Bold, b2.Font.Italic, b2.Font.Color });
			Assert.Equal(0xFF0000, a1.Interior.Color);
			// A bottom edge set on rows 1–2 draws only under the range's last row, so A1 has no
			// line and A2 has one.
			Assert.Null(a1.Borders[XlBordersIndex.xlEdgeBottom].LineStyle);
			Assert.Equal((int)XlLineStyle.xlContinuous, a2.Borders[XlBordersIndex.xlEdgeBottom].LineStyle);
			// FormatInteger sets the number format "###0".
			Assert.Equal("###0", a2.NumberFormat);
			Assert.Equal((int)XlHAlign.xlHAlignRight, b2.HorizontalAlignment);
			// The width was set over columns A to B and is checked on B.
			Assert.Equal(20.0, ws.Range["B1", "B1"].ColumnWidth);
			Assert.Equal(1, ws.Application.ActiveWindow.SplitRow);
			Assert.Equal("Report", ws.PageSetup.CenterHeader);
		}
	}
}
