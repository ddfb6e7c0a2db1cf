/*
 * The Excel command script of part 001 (OleXlDom.perform, got as the export gets it from
 * EnterpriseAdapter.GetOleXlDom), run against the Excel stand-in. The saved workbook is read back
 * through the stand-in's Application and Workbooks, as OleXlDom opens files.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using Microsoft.Office.Interop.Excel;
using Torderel.Privomex.Custom.SapConv.Platform;
using Xunit;

namespace Tests.Program
{
	public class OleXlDomTests : IDisposable
	{
		/// <summary>
		/// Passed for every optional COM parameter of the Excel calls.
		/// </summary>
		private static readonly object M = Missing.Value;
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "OleXlDomTests_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Each test gets its own DOM, and Dispose releases it before the temp directory is
		/// deleted.
		/// </summary>
		private readonly IOleExcelDom _dom = EnterpriseAdapter.GetOleXlDom();

		public OleXlDomTests() { Directory.CreateDirectory(_dir); }

		public void Dispose()
		{
			_dom.dispose();
			Directory.Delete(_dir, true);
		}

		/// <summary>
		/// Wraps the command elements in a &lt;commands&gt; root, which is the shape perform takes.
		/// </summary>
		private static XmlDocument Script(string commands)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<commands>" + commands + "</commands>");
			return doc;
		}

		/// <summary>
		/// Value2 gives the raw cell value, so numbers come back as double and an empty cell as
		/// null.
		/// </summary>
		private static object Value(Worksheet sheet, int row, int col)
		{
			return ((Range)sheet.Cells[row, col]).Value2;
		}

		[Fact]
		public void PerformFillsLoadedWorkbookAndSavesIt()
		{
			string template = Path.Combine(_dir, "template.xml"), voucher = Path.Combine(_dir, "voucher.xml");
			Application xl = new Application();
			Workbook book = xl.Workbooks.Add(M);
			Worksheet sheet = (Worksheet)book.ActiveSheet;
			sheet.Cells[1, 1] = "Kopf";
			sheet.Cells[4, 3] = "alt";
			book.SaveAs(template, M, M, M, M, M, XlSaveAsAccessMode.xlNoChange, M, M, M, M, M);
			xl.Quit();
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// Under de-DE the decimal put parses "1,5" with a comma as 1.5. The thread culture is
			// restored in finally.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				// Trace: the first move sets the cursor to row 2, column 1. The next move has an
				// unreadable row, which leaves the row as it was, then steps down 1 and right 1 to
				// (3,2). So 42 lands at (3,2) and 1.5 at (3,3). The text "4x" does not parse as
				// int and is stored as text at (4,2). The bare put at column 3 empties the "alt"
				// written into C4.
				_dom.perform(Script("<load file='" + template + "'/>" +
					"<move row='2' column='1'/><move row='x' down='1' right='1'/>" +
					"<put type='int'>42</put><put column='3' type='decimal'>1,5</put>" +
					"<put row='4' column='2' type='int'>4x</put><put column='3'/>" +
					"<save file='" + voucher + "'/>"));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}

			xl = new Application();
			sheet = (Worksheet)xl.Workbooks.Open(voucher, M, M, M, M, M, M, M, M, M, M, M, M, M, M).ActiveSheet;
			// The cell written into the template survives, so load opens the existing workbook
			// rather than starting a new one.
			Assert.Equal("Kopf", Value(sheet, 1, 1));
			Assert.Equal(42.0, Value(sheet, 3, 2));
			Assert.Equal(1.5, Value(sheet, 3, 3));
			Assert.Equal("4x", Value(sheet, 4, 2));
			Assert.Null(Value(sheet, 4, 3));
			xl.Quit();
		}

		[Fact]
		public void PerformStopsAtFirstCommandBeforeAnyWorkbook()
		{
			string voucher = Path.Combine(_dir, "voucher.xml");

			// A put with no workbook open fails at once. The message quotes the command as the XML
			// node renders it, with double quotes, and the later new and save commands never run.
			Exception e = Assert.Throws<Exception>(() => _dom.perform(Script("<put row='1' column='1'>x</put><new/><save file='" + voucher + "'/>")));

			Assert.Equal("Excel Command fehlgeschlagen: <put row=\"1\" column=\"1\">x</put>", e.Message);
			Assert.False(File.Exists(voucher));
		}
	}
}
