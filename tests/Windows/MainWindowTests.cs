/*
 * The main window's own jobs: the warning and error views of the protocol, the pick list of the
 * company mapping, the info box, the help viewer, and quitting with the last paths kept for the
 * next start.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv;
using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.SapConv.Skin;
using Tests.Program;
using Xunit;

namespace Tests.Windows
{
	/// <summary>
	/// Shares ProgramFixture's database and started program environment with the other tests of
	/// this collection.
	/// </summary>
	[Collection(ProgramDatabase.Name)]
	public class MainWindowTests
	{
		[Fact]
		public void WarningAndErrorViewsShowTheProtocolRowsWithTheirGrades()
		{
			// The protocol keeps rows from other tests, so a unique tag picks out only this test's
			// rows.
			string tag = Guid.NewGuid().ToString("N");
			ITracker tr = Common.MainEnv.tracker;
			tr.addTrack(Facility.APPLICATION, Severity.INFO, "i" + tag);
			tr.addTrack(Facility.APPLICATION, Severity.WARNING, "w" + tag);
			tr.addTrack(Facility.APPLICATION, Severity.ERROR, "e" + tag);
			// The main window is created after the tracks are written.
			MainForm main = Ui.NewMainForm();

			// Clicks the given handler, expects exactly one window to open and captures its table
			// and grid. It checks the column headers and the message column width, then returns
			// "grade message" for this test's tagged rows.
			Func<string, string[]> view = handler =>
			{
				DataTable t = null;
				DataGridView g = null;
				Assert.Single(Ui.Meeting(() => Ui.Click(main, handler), f => { t = Ui.Table((DataGridForm)f); g = Ui.Get<DataGridControl>(f, "dataGridControl").dataGridView; }));
				Assert.Equal(new object[] { "Zeit", "BNR", 450 }, new object[] { g.Columns[0].HeaderText, g.Columns[4].HeaderText, g.Columns[3].Width });
				return t.Rows.Cast<DataRow>().Where(r => ((string)r["meldung"]).EndsWith(tag)).Select(r => r["stufe"] + " " + r["meldung"]).ToArray();
			};

			// The warning view shows warnings and errors but not the info row. The error view
			// shows errors only.
			Assert.Equal(new[] { "WARNUNG w" + tag, "FEHLER e" + tag }, view("btn_ShowWarnProt"));
			Assert.Equal(new[] { "FEHLER e" + tag }, view("btn_ShowErrProt"));
		}

		[Fact]
		public void PickListFillsTheKeysFromTheDoubleClickedRow()
		{
			// Two rows are inserted so that picking PICK2 differs from taking the first row. The
			// finally block removes them.
			Common.MainEnv.dbVert.ExecuteStmt("insert into u_sdl_map_company (bnr, mnr, company_id) values (8001, 1, 'PICK1'), (8002, 2, 'PICK2')");
			try
			{
				MainForm main = Ui.NewMainForm();
				object[] picked = null;
				var captions = Ui.Meeting(() => Ui.Click(main, "btn_fibuSelectMdt_Click"), f =>
				{
					DataGridView grid = Ui.Get<DataGridControl>(f, "dataGridControl").dataGridView;
					DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => "PICK2".Equals(r.Cells[2].Value));
					// Moving the current cell to the PICK2 row is what the double-click then
					// picks.
					grid.CurrentCell = row.Cells[0];
					picked = row.Cells.Cast<DataGridViewCell>().Select(c => c.Value).ToArray();
					Ui.Call(Ui.Get<DataGridControl>(f, "dataGridControl"), "dataGridView_DoubleClick", grid, EventArgs.Empty);
					Assert.False(f.Visible);
				});

				Assert.Equal(new[] { "Ordnungsbegriff - Zuordnung" }, captions);
				Assert.Equal(new object[] { 8002, 2, "PICK2" }, picked);
				// The picked keys land in the main window's text boxes as text.
				Assert.Equal(new[] { "8002", "2", "PICK2" }, new[] { "t_fibu_bnr", "t_fibu_mnr", "t_fibu_company_id" }.Select(n => Ui.Get<TextBox>(main, n).Text));
			}
			finally
			{
				Common.MainEnv.dbVert.ExecuteStmt("delete from u_sdl_map_company where bnr in (8001, 8002)");
			}
		}

		[Fact]
		public void InfoShowsProgramAndDatabaseVersion()
		{
			var d = new InfoDialog();
			Assert.Contains("DB 2.00", Ui.Get<Label>(d, "lbl_msg").Text);
			Assert.StartsWith(Common.AppDtvConfig.ProgName + " ", Ui.Get<Label>(d, "lbl_pubName").Text);
		}

		[Fact]
		public void HelpRunsTheConfiguredViewerOnTheShippedHelpFile()
		{
			string dir = Path.Combine(Path.GetTempPath(), "help" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			string viewer = Path.Combine(dir, "viewer"), got = Path.Combine(dir, "got");
			// This script stands in for a help viewer: it writes the arguments it is started with
			// into the file got.
			File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" > " + got + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
			string old = Environment.CurrentDirectory;
			Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
			try
			{
				// The help file path is relative, so the current directory is set to the build
				// output, where Content/Onlinehelp.chm exists.
				Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
				Ui.Click(Ui.NewMainForm(), "mn_Help_Click");
				// The viewer runs as a separate process, so the test polls for its output for up
				// to 50 × 100 ms, which is 5 seconds.
				for (int i = 0; i < 50 && !File.Exists(got); i++)
					System.Threading.Thread.Sleep(100);
				string file = File.ReadAllText(got).Trim();
				Assert.Equal("Content/Onlinehelp.chm", file);
				Assert.True(File.Exists(file));
			}
			finally
			{
				Environment.CurrentDirectory = old;
				Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
				Directory.Delete(dir, true);
			}
		}

		[Fact]
		public void QuitKeepsTheLastPathsForTheNextStart()
		{
			MainForm main = Ui.NewMainForm();
			main.Show();
			Ui.Get<TextBox>(main, "t_fibu_srcFile").Text = "/daten/4711_99_Lohn.txt";
			Ui.Get<TextBox>(main, "t_fibu_dstFile").Text = "/ziel/4711_99.xls";
			Ui.Click(main, "mn_AppQuit_Click");
			// Writes to the database the settings that quitting left in Common.settings.
			PropertyDictionary.WriteSettingsDb(Common.MainEnv);
			// Clearing the values in memory proves that the next window gets them from the
			// database read, not from memory.
			Common.settings.lruFibuImportSrcFileName = "";
			Common.settings.lruFibuExportDestFileName = "";

			PropertyDictionary.ReadSettingsDb(Common.MainEnv);
			MainForm next = Ui.NewMainForm();

			Assert.Equal("/daten/4711_99_Lohn.txt", Ui.Get<TextBox>(next, "t_fibu_srcFile").Text);
			Assert.Equal("/ziel/4711_99.xls", Ui.Get<TextBox>(next, "t_fibu_dstFile").Text);
		}
	}
}
