using System;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Torderel.Privomex.Custom.CuteBase;
using Xunit;

namespace Tests.LibraryForms {
	public class GridViewPrinterTests {
		// Mono prints through CUPS: a local cupsd with a cups-pdf queue "PDF" (packages cups, printer-driver-cups-pdf) stands in for the printer.
		private static void StartPrinter() {
			// The shell line starts cupsd only if it is not running and adds the PDF queue only if
			// lpstat does not know it, so repeated runs change nothing.
			ProcessStartInfo start = new ProcessStartInfo("sh", "-c \"pgrep -x cupsd >/dev/null || cupsd; "
				+ "lpstat -p PDF >/dev/null 2>&1 || lpadmin -p PDF -v cups-pdf:/ -E -P /usr/share/ppd/cups-pdf/CUPS-PDF_opt.ppd\"");
			start.UseShellExecute = false;
			using (Process sh = Process.Start(start)) {
				sh.WaitForExit();
			}
		}

		private static int Pages(string file) {
			// The page count is read from the "%%Pages:" comment of the PostScript output.
			return int.Parse(Regex.Match(File.ReadAllText(file), @"%%Pages: (\d+)").Groups[1].Value);
		}

		// The printed text, read back by ghostscript's txtwrite device.
		private static string Text(string file) {
			ProcessStartInfo start = new ProcessStartInfo("gs", "-q -dNOPAUSE -dBATCH -sDEVICE=txtwrite -sOutputFile=- \"" + file + "\"");
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			using (Process gs = Process.Start(start)) {
				return gs.StandardOutput.ReadToEnd();
			}
		}

		[Fact]
		public void StartPrintJob_FullPageOfRows_IsOnePage_OneRowMoreMakesTwo() {
			StartPrinter();
			// Each run writes to its own temp file, which is deleted in finally.
			string file = Path.Combine(Path.GetTempPath(), "gridprint-" + Guid.NewGuid().ToString("N") + ".ps");
			DataTable table = new DataTable();
			table.Columns.Add("Konto");
			table.Columns.Add("Betrag", typeof(decimal));
			table.Rows.Add("1000", 1.5m);
			using (Form form = new Form()) {
				DataGridView grid = new DataGridView(); // with the new-row placeholder, as an editable grid window has it
				grid.Dock = DockStyle.Fill;
				grid.DataSource = table;
				form.Controls.Add(grid);
				form.Show();
				GridViewPrinter printer = new GridViewPrinter();
				// GridViewPrinter keeps its PrintDocument private; reflection reaches it so the
				// output can be redirected to the PDF queue's file.
				PrintDocument doc = (PrintDocument)LibraryFormsTests.Field(printer, "_pd");
				doc.PrinterSettings.PrinterName = "PDF";
				doc.PrinterSettings.PrintToFile = true;
				doc.PrinterSettings.PrintFileName = file;
				try {
					printer.StartPrintJob("Buchungen", grid);
					// The page capacity is read after a first print, so the table can then be
					// filled to exactly one page of rows.
					int perPage = (int)LibraryFormsTests.Field(printer, "linesPerPage");
					while (table.Rows.Count < perPage) {
						table.Rows.Add("1000", 1.5m);
					}
					printer.StartPrintJob("Buchungen", grid);
					// The grid also shows its new-row placeholder, yet exactly one page is
					// expected, so the placeholder takes no line.
					Assert.Equal(1, Pages(file));
					string text = Text(file);
					foreach (string expected in new[] { "Buchungen", "Konto", "1000", "Seite 1 / 1" }) {
						Assert.Contains(expected, text);
					}
					// One row more than a page holds makes a second page, and the footer counts
					// "Seite 2 / 2".
					table.Rows.Add("1000", 1.5m);
					printer.StartPrintJob("Buchungen", grid);
					Assert.Equal(2, Pages(file));
					Assert.Contains("Seite 2 / 2", Text(file));
				} finally {
					File.Delete(file);
				}
			}
		}
	}
}
