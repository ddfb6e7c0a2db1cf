/*
 * The voucher conversion as the main window joins it: CommandProcessor.finStartImport (FibuDtvReader)
 * on small files of both layouts, FibuDtvReader.ReloadConvert with other conversion settings,
 * finStartExport (FibuSapWriter, the stored stylesheet, OleXlDom on the Excel stand-in) with the
 * voucher read back, finConvert, and a Berater/Mandant refused by the usage rights.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Office.Interop.Excel;
using NuKo = De.Torderel.CPWS.Framework.Utils.NuKo;
using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv;
using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.SapConv.Engine.Finance;
using Tests.Program;
using Xunit;

namespace Tests.Conversion
{
	/// <summary>
	/// Runs the voucher conversion end to end against the shared program database. Each test writes
	/// a small semicolon file into its own temporary folder and builds a FibuEnvironment from the
	/// stored settings. It then drives the command processor or the reader directly. Results are
	/// read back from u_sdl_fibu_export, warnings from u_sdl_protokoll, and counters and check sums
	/// from the environment. The template table is shared state: the constructor repoints every
	/// entry and Dispose writes the captured name back. The xUnit collection attribute keeps these
	/// tests from running in parallel with the other tests of that collection.
	/// </summary>
	[Collection(ProgramDatabase.Name)]
	public class ConversionTests : IDisposable
	{
		/// <summary>
		/// xUnit creates one class instance per test, so the GUID gives each test a folder of its
		/// own.
		/// </summary>
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "ConversionTests_" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// Field initializers run before the constructor body, so this holds the configured "By
		/// Design V.3.0" name before any entry is rewritten; both the constructor and Dispose build
		/// every entry from this one name.
		/// </summary>
		private readonly string _templateFile = GlobalProperties.FibuTemplates["By Design V.3.0"].fileName;

		/// <summary>
		/// The export opens Content/ beside the running exe, here the test runner's: the template
		/// entries point from there to the copy beside the tests.
		/// </summary>
		public ConversionTests()
		{
			Directory.CreateDirectory(_dir);
			// The path starts at "/" and climbs thirty "../" steps, so a folder prefixed by the
			// export is climbed out of and the absolute path of Content beside the tests is what
			// remains; TrimStart drops a leading slash so none doubles up after the climb.
			foreach (FibuTemplateInfo t in GlobalProperties.FibuTemplates.Values)
				t.fileName = "/" + string.Concat(Enumerable.Repeat("../", 30)) + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content", _templateFile).TrimStart('/');
		}

		public void Dispose()
		{
			// Each entry, whatever name it had, gets the captured name back, so later tests of the
			// collection find the entries unchanged.
			foreach (FibuTemplateInfo t in GlobalProperties.FibuTemplates.Values)
				t.fileName = _templateFile;
			// Recursive, so the source files and any exported voucher go with the folder.
			Directory.Delete(_dir, true);
		}

		/// <summary>A line of the 12-field layout: amount in cents with S/H, then the accounts.</summary>
		private static string Line86(string umsShkz, string gegenkonto, string konto, string kost1 = "", string yyyymm = "202402")
		{
			// Line86("12345 S", "4100", "1755", "K 1") gives "12345 S;x;4100;202402;B1;2902;1755;K
			// 1;;;;Lohn 1755": twelve fields, counter account third, period fourth, account
			// seventh, cost centre eighth, text last.
			return umsShkz + ";x;" + gegenkonto + ";" + yyyymm + ";B1;2902;" + konto + ";" + kost1 + ";;;;Lohn " + konto;
		}

		/// <summary>A data line of the wide layout with the given number of fields.</summary>
		private static string Line88(int fields, string umsatz, string sh, string konto, string gegenkonto, string kost1 = "")
		{
			string[] f = Enumerable.Repeat("", fields).ToArray();
			// Zero-based positions, with the cost centre at 42, so fields must be at least 43; the
			// amount is written with a decimal comma, not in cents.
			f[0] = umsatz; f[1] = sh; f[6] = konto; f[7] = gegenkonto; f[9] = "2902"; f[10] = "202402"; f[13] = "Lohn " + konto; f[42] = kost1;
			// The last field is never empty, so the line does not end in a separator.
			f[fields - 1] = "z";
			return string.Join(";", f);
		}

		private static string Fields(int n)
		{
			// Fields(3) gives "F1;F2;F3", a header line of exactly n columns.
			return string.Join(";", Enumerable.Range(1, n).Select(i => "F" + i));
		}

		private string MakeFile(params string[] lines)
		{
			// Every call writes the same name, so a second MakeFile in a test overwrites the first
			// file; the name begins with the 4711 and 99 that Env sets.
			string file = Path.Combine(_dir, "4711_99_Lohn.txt");
			File.WriteAllLines(file, lines, Encoding.GetEncoding("Windows-1252"));
			return file;
		}

		private static FibuEnvironment Env(string file)
		{
			FibuEnvironment fe = new FibuEnvironment(Common.MainEnv);
			// The stored settings are loaded first, so the assignments below and later changes by
			// the tests override them.
			Torderel.Privomex.Custom.SapConv.Engine.Controller.CommandProcessor.populateFibuParamsFromSettings(fe.Parameter);
			fe.Parameter.ImportFileName = file;
			fe.Parameter.Berater = 4711;
			fe.Parameter.Mandant = 99;
			fe.Parameter.SapCompanyId = "C100";
			return fe;
		}

		private static string[] Postings()
		{
			// Rows come back in insertion order by auto_lfd_nr as "account side amount
			// cost_centre". The amount is printed invariant, so it reads 123.45, and an empty cost
			// centre leaves a trailing space, as in "4110 H 0.05 ".
			return Common.MainEnv.dbVert.GetDataTable("select account, credit_debit, amount, cost_centre from u_sdl_fibu_export order by auto_lfd_nr")
				.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + " " + ((decimal)r[2]).ToString(CultureInfo.InvariantCulture) + " " + r[3]).ToArray();
		}

		private static void AssertSums(FibuEnvironment fe, int lines, int created, decimal soll, decimal haben, decimal debit, decimal credit)
		{
			// Comparing two arrays reports all six values in one failure: lines read, records
			// created, source S and H totals, then debit and credit of the postings.
			Assert.Equal(new object[] { lines, created, soll, haben, debit, credit },
				new object[] { fe.CountLinesSrcGelesen, fe.CountRecordsCreated, fe.ckSumsSoll, fe.ckSumsHabn, fe.ckSamtDebt, fe.ckSamtCred });
		}

		[Fact]
		public void ImportOf12FieldLayoutConvertsPostingsAndCounterPostings()
		{
			// the first line ends in an empty field
			FibuEnvironment fe = Env(MakeFile(Line86("12345 S", "4100", "1755", "K 1").Replace("Lohn 1755", ""), Line86("5 S", "4110", "1755"), Line86("2000 H", "4120", "1756")));

			Result rs = Common.CmdProcessor.finStartImport(fe);

			Assert.True(rs.ok, rs.msg);
			// The sign is switched (setting default), the first row of each konto gets its counter-posting.
			Assert.Equal(new[] { "4100 H 123.45 K 1", "1755 S 123.45 K 1", "4110 H 0.05 ", "4120 S 20.00 ", "1756 H 20.00 " }, Postings());
			// Cents become amounts: 12345 gives 123.45. Source S lines give soll 123.45 + 0.05 =
			// 123.50 and haben 20.00. Postings give debit 123.45 + 20.00 = 143.45 and credit
			// 123.45 + 0.05 + 20.00 = 143.50.
			AssertSums(fe, 3, 5, 123.50m, 20.00m, 143.45m, 143.50m);
			// Period 202402 becomes the last day of that month, the 29th in a leap year.
			Assert.Equal(new DateTime(2024, 2, 29), Common.MainEnv.dbVert.GetStmtScalar("select posting_date from u_sdl_fibu_export"));

			// a file of an unknown layout afterwards shows no totals of the run before
			fe.Parameter.ImportFileName = MakeFile("1;2;3;4;5");
			// The file is overwritten at the same path; five fields match neither layout, and the
			// counters are reset to zero, not left from the run before.
			Assert.False(Common.CmdProcessor.finStartImport(fe).ok);
			AssertSums(fe, 0, 0, 0m, 0m, 0m, 0m);
		}

		[Theory]
		[InlineData(116)]
		[InlineData(119)]
		public void ImportOfWideLayoutSkipsTheHeaderLines(int fields)
		{
			// Two header lines precede the data: thirty names plus a trailing separator, then a
			// line of the tested width. Only the two data lines count as read.
			FibuEnvironment fe = Env(MakeFile(Fields(30) + ";", Fields(fields),
				Line88(fields, "100,50", "S", "1755", "4100", "10"), Line88(fields, "99,50", "H", "1756", "4100", "10")));

			Result rs = Common.CmdProcessor.finStartImport(fe);

			Assert.True(rs.ok, rs.msg);
			// Each line has its own account, so both get a counter-posting; debit and credit are
			// each 100.50 + 99.50 = 200.00.
			Assert.Equal(new[] { "4100 H 100.50 10", "1755 S 100.50 10", "4100 S 99.50 10", "1756 H 99.50 10" }, Postings());
			AssertSums(fe, 2, 4, 100.50m, 99.50m, 200.00m, 200.00m);
		}

		[Fact]
		public void ReloadConvertAppliesSplitOptionsSignAndAccountRules()
		{
			FibuEnvironment fe = Env(MakeFile(Line86("1000 S", "4100", "1755", " K  1 "), Line86("2000 S", "4110", "1755"), Line86("3000 H", "4120", "1756")));
			Assert.True(Common.CmdProcessor.finStartImport(fe).ok);

			fe.Parameter.SplitAllEntries = true;
			fe.Parameter.SwitchSign = false;
			fe.Parameter.CostSpaceReplace = "_";
			// This runs the conversion again after the import above, with the changed parameters,
			// and its postings replace the import's.
			Assert.True(new FibuDtvReader(fe, true).ReloadConvert().ok);
			// With SplitAllEntries even the second 1755 line gets its counter-posting. Without
			// SwitchSign, 4100 keeps the source side S. " K  1 " loses its outer spaces and each
			// inner space becomes "_", giving "K__1".
			Assert.Equal(new[] { "4100 S 10.00 K__1", "1755 H 10.00 K__1", "4110 S 20.00 ", "1755 H 20.00 ", "4120 H 30.00 ", "1756 S 30.00 " }, Postings());
			AssertSums(fe, 3, 6, 30.00m, 30.00m, 60.00m, 60.00m);

			// A split account: only its lines get the counter-posting.
			fe.Parameter.SplitAllEntries = false;
			fe.Parameter.SplitAccount = "1756";
			fe.Parameter.AccountPrefix = "00";
			Assert.True(new FibuDtvReader(fe, true).ReloadConvert().ok);
			// Only the 1756 line is split, so it alone yields two rows; the prefix "00" is put
			// before every account.
			Assert.Equal(new[] { "004100 S 10.00 K__1", "004110 S 20.00 ", "004120 H 30.00 ", "001756 S 30.00 " }, Postings());

			fe.Parameter.AccountSuffix = "12345678901";
			Result rs = new FibuDtvReader(fe, true).ReloadConvert();
			Assert.False(rs.ok);
			// The prefix, 4100 and the eleven-digit suffix make 2 + 4 + 11 = 17 characters, one
			// over the limit of 16, and the conversion fails.
			Assert.Contains("'00410012345678901' für das Feld Konto \r\nüberschreitet die maximale Länge von 16 Zeichen.", rs.msg);
		}

		[Theory]
		[InlineData("gegenkonto", "Erforderliches Feld 'gegenkonto' nicht gefüllt.")]
		[InlineData("yyyymm", "Feld 'yyyymm' muss numerisch sein.")]
		[InlineData("short", "Die Eingabedatei hat nicht das erwartete Datenformat.")]
		[InlineData("long", "Falsche Anzahl Spalten in Herkunftsdatei. Erwartet: 12, Vorhanden: 13 in Zeile 2.")]
		[InlineData("layout", "Das Dateiformat wurde nicht erkannt. Die Anzahl der Spalten (5) ist ungültig.")]
		[InlineData("missing", "Fehler beim Einlesen der Datei ")]
		public void ImportRefusesFaultyFiles(string fault, string message)
		{
			string good = Line86("1000 S", "4100", "1755");
			string bad = fault == "gegenkonto" ? Line86("1000 S", "", "1755") : fault == "yyyymm" ? Line86("1000 S", "4100", "1755", "", "2024x2")
				: fault == "short" ? "1000 S" : fault == "long" ? good + ";extra" : good;
			string file = MakeFile(fault == "layout" ? "1;2;3;4;5" : good, bad);
			// The file is written and then deleted, so the import meets a path that does not
			// exist.
			if (fault == "missing")
				File.Delete(file);

			Result rs = Common.CmdProcessor.finStartImport(Env(file));

			Assert.False(rs.ok);
			Assert.Contains(message, rs.msg);
			// Only the text before the first apostrophe is looked for in the protocol; a message
			// without one is searched whole.
			Assert.Contains(message.Split('\'')[0], string.Join("|", Common.MainEnv.dbVert.GetResultColumn("select hinweise from u_sdl_protokoll")));
		}

		[Fact]
		public void ImportPadsLinesWithTooFewFieldsAndWarns()
		{
			// The second line has seven of twelve fields; it is still imported and counted as
			// read.
			FibuEnvironment fe = Env(MakeFile(Line86("1000 S", "4100", "1755"), "1000 H;x;4100;202402;B1;2902;1755"));

			Assert.True(Common.CmdProcessor.finStartImport(fe).ok);

			Assert.Equal(2, fe.CountLinesSrcGelesen);
			Assert.Contains("Zu wenig Spalten in Herkunftsdatei. Werden als Leerwerte ergänzt. Erwartet: 12, Vorhanden: 7 in Zeile 2.", string.Join("|", Common.MainEnv.dbVert.GetResultColumn("select hinweise from u_sdl_protokoll")));
		}

		[Fact]
		public void ExportFillsTheVoucherTemplateInTheProgramsCulture()
		{
			FibuEnvironment fe = Env(MakeFile(Line86("123456 S", "4100", "1755", "K1"), Line86("5 H", "4110", "1756")));
			Assert.True(Common.CmdProcessor.finStartImport(fe).ok);
			string voucher = Path.Combine(_dir, "voucher.xls");
			fe.Parameter.ExportFileNameBase = voucher;
			fe.Parameter.HeaderNote = "Lohn 02/2024";
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// The export runs under de-DE, and the finally restores the caller's culture even if
			// the export throws.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			Result rs;
			try
			{
				rs = Common.CmdProcessor.finStartExport(fe);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}

			Assert.True(rs.ok, rs.msg);
			Application xl = new Application();
			object m = Missing.Value;
			// Workbooks.Open takes fifteen parameters, so the file name is followed by fourteen
			// Missing values.
			Worksheet sheet = (Worksheet)xl.Workbooks.Open(voucher, m, m, m, m, m, m, m, m, m, m, m, m, m, m).ActiveSheet;
			Func<int, int, object> cell = (r, c) => ((Range)sheet.Cells[r, c]).Value2;
			// Column B of the header rows is read. The date is text in ISO order although the
			// export ran under de-DE.
			Assert.Equal(new object[] { "C100", "00047", "601", "10", "2024-02-29", "Lohn 02/2024" },
				new[] { 2, 3, 4, 6, 7, 8 }.Select(r => cell(r, 2)).ToArray());
			// Row 10 is the column header and postings start at row 11. "123456 S" arrives as the
			// number 1234.56, and the currency and text appear on the first posting row.
			Assert.Equal(new object[] { "Konto", "4100", "S", 1234.56, "EUR", "K1", "Lohn 1755", "1755", "H", "4110" },
				new[] { cell(10, 1), cell(11, 1), cell(12, 2), cell(12, 3), cell(11, 4), cell(11, 5), cell(11, 6), cell(12, 1), cell(11, 2), cell(13, 1) });
			Assert.Equal(0.05, cell(13, 3));
			// Nothing is written at row 15, so the postings end before it.
			Assert.Null(cell(15, 1));
			// The Excel process is closed before the second export, which only checks the
			// destination.
			xl.Quit();

			// The same destination again: refused, as the main window refuses it.
			Assert.Contains("Die Zielangabe '" + voucher + "' ist kein gültiger Dateiname.", Common.CmdProcessor.finStartExport(fe).msg);
		}

		[Fact]
		public void ExportRefusesWithoutTemplateOrData()
		{
			FibuEnvironment fe = Env(MakeFile(Line86("1000 S", "4100", "1755")));
			fe.Parameter.ExportFileNameBase = Path.Combine(_dir, "voucher.xls");
			// An empty template name is refused first; next comes a name that no entry has.
			fe.Parameter.ExcelVoucherTemplateFileName = "";
			Assert.Equal("Es wurde keine SAP-Vorlage ausgewählt.", Common.CmdProcessor.finStartExport(fe).msg);
			fe.Parameter.ExcelVoucherTemplateFileName = "By Design V.9";
			Assert.Equal("Die SAP-Vorlage 'By Design V.9' ist nicht konfiguriert.", Common.CmdProcessor.finStartExport(fe).msg);

			// With no converted data the export succeeds without a file and leaves a warning.
			fe.Parameter.ExcelVoucherTemplateFileName = "By Design V.2.0";
			// With the converted table emptied, the export still reports success but writes no
			// file and logs a warning instead.
			Common.MainEnv.dbVert.ExecuteStmt("delete from u_sdl_fibu_export");
			Assert.True(Common.CmdProcessor.finStartExport(fe).ok);
			Assert.False(File.Exists(fe.Parameter.ExportFileNameBase));
			Assert.Contains("Es liegen keine Daten zum Export vor.", Common.MainEnv.dbVert.GetResultColumn("select hinweise from u_sdl_protokoll"));
		}

		[Fact]
		public void FinConvertImportsAndExportsInOneGo()
		{
			string voucher = Path.Combine(_dir, "out.xls");

			// The Berater and Mandant numbers go in as strings here; the voucher is read as text
			// because the file is spreadsheet XML.
			Result rs = Common.CmdProcessor.finConvert(MakeFile(Line86("1000 S", "4100", "1755")), "4711", "99", "C100", voucher);

			Assert.True(rs.ok, rs.msg);
			Assert.Contains("<Data ss:Type=\"String\">1755</Data>", File.ReadAllText(voucher));
			// A source that does not exist fails the whole run and no voucher is written.
			Assert.False(Common.CmdProcessor.finConvert(Path.Combine(_dir, "none.txt"), "4711", "99", "C100", Path.Combine(_dir, "out2.xls")).ok);
			Assert.False(File.Exists(Path.Combine(_dir, "out2.xls")));
		}

		[Fact]
		public void RefusedBeraterMandantStopsImportAndExport()
		{
			FibuEnvironment fe = Env(MakeFile(Line86("1000 S", "4100", "1755"), Line86("1000 H", "4100", "1756")));
			Result first = Common.CmdProcessor.finStartImport(fe);
			Assert.True(first.ok, first.msg);
			// The usage control is a private static field of Common, read by reflection so the
			// granting instance can be put back in the finally.
			FieldInfo nuko = typeof(Common).GetField("_nuko", BindingFlags.NonPublic | BindingFlags.Static);
			object granting = nuko.GetValue(null);
			string rights = Path.Combine(Common.AppDtvConfig.KonfigDir, NuKo.RIGHTS_FILE);
			File.WriteAllText(rights, "refuse P0000134 0101 4711 99\n");
			try
			{
				// The new NuKo is built after the rights file is written, and it replaces the one
				// the earlier import ran under.
				nuko.SetValue(null, new NuKo(Common.AppDtvConfig, null));
				fe.Parameter.ExportFileNameBase = Path.Combine(_dir, "voucher.xls");

				// The same file imported fine a moment before, so the refusal comes from the
				// rights alone; the export is refused too and writes no file.
				Result imp = Common.CmdProcessor.finStartImport(fe), exp = Common.CmdProcessor.finStartExport(fe);

				Assert.Contains("Die Berater / Mandantennummer 4711/99 ist durch die Nutzungskontrolle gesperrt.", imp.msg);
				Assert.Contains("Die Berater / Mandantennummer 4711/99 ist durch die Nutzungskontrolle gesperrt.", exp.msg);
				Assert.False(File.Exists(fe.Parameter.ExportFileNameBase));
			}
			finally
			{
				// The rights file is deleted before the original instance is restored, so later
				// tests find neither.
				File.Delete(rights);
				nuko.SetValue(null, granting);
			}
		}
	}
}
