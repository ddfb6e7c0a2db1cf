/*
 * The settings window (Extras > Einstellungen): the mapping grid, expert mode, the conversion
 * options, the template with its Excel version warning, the action after export and the header
 * codes are applied with OK, and the next import or export takes them from the parameters.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Torderel.Privomex.Custom.SapConv;
using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.SapConv.Skin;
using Tests.Program;
using Xunit;

namespace Tests.Windows
{
	[Collection(ProgramDatabase.Name)]
	public class SettingsWindowTests
	{
		[Fact]
		public void OkAppliesEveryTabToSettingsParametersAndMapping()
		{
			GlobalProperties g = Common.settings;
			var old = new object[] { g.appAllowDbEdit, g.fibuVoraussBeitragSchuld, g.fibuSplitAllEntries, g.fibuSplitAccount, g.fibuExcelCompleteAction, g.fibuSapVoucherEmptySource, g.fibuSapSetOfBooks };
			var newer = new FibuTemplateInfo("Test V.9", "SapVoucher", ".xls", Common.ExcelVersionMajor + 1, 0, "2099");
			GlobalProperties.FibuTemplates.Add(newer.id, newer);
			Common.MainEnv.dbVert.ExecuteStmt("insert into u_sdl_map_company (bnr, mnr, company_id) values (8200, 2, 'ALT')");
			MainForm main = Ui.NewMainForm();
			try
			{
				var s = new MainSettingsForm();
				s.Show();
				Ui.Get<CheckBox>(s, "ck_appAllowDbEdit").Checked = true;
				Ui.Get<RadioButton>(s, "opt_fibuSplitSpcl").Checked = true;
				Assert.True(Ui.Get<TextBox>(s, "t_fibu_SplitAccount").Enabled);
				Ui.Get<TextBox>(s, "t_fibu_SplitAccount").Text = "4711";
				Ui.Get<ComboBox>(s, "cb_ExcelCompleteAction").SelectedIndex = 1;
				Ui.Get<TextBox>(s, "t_SapSetOfBooks").Text = "B9";
				ComboBox templates = Ui.Get<ComboBox>(s, "cb_fibuSapVoucherVersion");
				Assert.Equal(new[] { "Fehler" }, Ui.Meeting(() => templates.SelectedItem = newer));
				Assert.Empty(Ui.Meeting(() => templates.SelectedItem = GlobalProperties.FibuTemplates["By Design V.3.0"]));
				// through the grid's mouse and key handling: two rows typed one after the other into the grid's
				// new row and applied, the first row's Firma edited and applied, the new row entered, its edit
				// begun by a second click, left for the first row and entered again for a third row; no box and
				// no empty row come of it
				DataGridView grid = Ui.Get<ValiDataGrid>(s, "dgc_mandantStamm").dataGridView;
				int rows = grid.Rows.Count;
				object[] first = { grid.Rows[0].Cells[0].Value, grid.Rows[0].Cells[1].Value };
				Action<Keys> key = k => Ui.Call(grid, "ProcessDataGridViewKey", new KeyEventArgs(k));
				Action<string, Keys> type = (text, k) => { key(Keys.F2); grid.EditingControl.Text = text; key(k); };
				Assert.Empty(Ui.Meeting(() =>
				{
					Ui.ClickCell(grid, 0, grid.NewRowIndex);
					foreach (string text in new[] { "8201", "3", "SET", "8203", "5", "BETA" })
						type(text, Keys.Tab);
					Ui.Click(s, "btn_Save_Click");
					Ui.ClickCell(grid, 2, 0);
					type("C200", Keys.Enter);
					Ui.Click(s, "btn_Save_Click");
					Ui.ClickCell(grid, 0, grid.NewRowIndex);
					Ui.ClickCell(grid, 0, grid.NewRowIndex);
					Ui.ClickCell(grid, 0, 0);
					Ui.ClickCell(grid, 0, grid.NewRowIndex);
					foreach (string text in new[] { "8204", "7", "GAMMA" })
						type(text, Keys.Tab);
				}));
				Assert.Equal(rows + 3, grid.Rows.Count);
				// a key typed again is refused with the program's warning and the window stays open, until the
				// row is deleted
				type("8201", Keys.Tab); type("3", Keys.Tab);
				Assert.Contains("doppelte Schlüssel", Ui.Texts(() => Ui.Click(s, "btn_OK_Click")).Single());
				Assert.True(s.Visible);
				Ui.ClickCell(grid, 0, rows + 2);
				Ui.Click(s, "zeileLöschenToolStripMenuItem_Click");

				Assert.Empty(Ui.Meeting(() => Ui.Click(s, "btn_OK_Click")));

				Assert.False(s.Visible);
				Assert.True(g.appAllowDbEdit && g.fibuVoraussBeitragSchuld && !g.fibuSplitAllEntries);
				Assert.Equal(new object[] { "4711", 1, "By Design V.3.0", "B9" }, new object[] { g.fibuSplitAccount, g.fibuExcelCompleteAction, g.fibuSapVoucherEmptySource, g.fibuSapSetOfBooks });
				Assert.Equal(new object[] { "By Design V.3.0", 1, "B9" }, new object[] { main.FibuEnv.Parameter.ExcelVoucherTemplateFileName, main.FibuEnv.Parameter.ExcelCompleteAction, main.FibuEnv.Parameter.SetOfBooks });
				Assert.Equal(new[] { "SET", "BETA", "GAMMA", "C200" }, new[] { "bnr = 8201", "bnr = 8203", "bnr = 8204", "bnr = " + first[0] + " and mnr = " + first[1] }
					.Select(w => Common.MainEnv.dbVert.GetStmtScalar("select company_id from u_sdl_map_company where " + w)));
			}
			finally
			{
				GlobalProperties.FibuTemplates.Remove(newer.id);
				Common.MainEnv.dbVert.ExecuteStmt("delete from u_sdl_map_company where bnr in (8200, 8201, 8203, 8204)");
				g.appAllowDbEdit = (bool)old[0]; g.fibuVoraussBeitragSchuld = (bool)old[1]; g.fibuSplitAllEntries = (bool)old[2];
				g.fibuSplitAccount = (string)old[3]; g.fibuExcelCompleteAction = (int)old[4]; g.fibuSapVoucherEmptySource = (string)old[5]; g.fibuSapSetOfBooks = (string)old[6];
			}
		}

		[Fact]
		public void MappingGridRowsAreDeletedAndCounted()
		{
			Common.MainEnv.dbVert.ExecuteStmt("insert into u_sdl_map_company (bnr, mnr, company_id) values (8202, 4, 'DEL')");
			Ui.NewMainForm();
			var s = new MainSettingsForm();
			s.Show();
			ValiDataGrid grid = Ui.Get<ValiDataGrid>(s, "dgc_mandantStamm");
			DataGridView g = grid.dataGridView;

			int rows = Convert.ToInt32(Common.MainEnv.dbVert.GetStmtScalar("select count(*) from u_sdl_map_company"));

			// with the grid's new row current nothing is deleted; an edit of the row (Mono's grid begins one on
			// a right click) is cancelled, not written into another row
			Ui.ClickCell(g, 0, g.NewRowIndex);
			Ui.Click(s, "zeileLöschenToolStripMenuItem_Click");
			// a Mandant that isn't a number is marked beside the editor, and the mark goes once it is corrected
			DataGridViewRow del = g.Rows.Cast<DataGridViewRow>().First(r => "DEL".Equals(r.Cells[2].Value));
			ErrorProvider marks = Ui.Get<ErrorProvider>(grid, "_oErrorProvider");
			g.CurrentCell = del.Cells[1];
			Ui.Call(g, "ProcessDataGridViewKey", new KeyEventArgs(Keys.F2));
			Control editor = g.EditingControl;
			editor.Text = "x";
			Assert.Equal(new[] { "Mandantenstamm-Bearbeitung" }, Ui.Meeting(() => Ui.Call(g, "ProcessDataGridViewKey", new KeyEventArgs(Keys.Enter))));
			Assert.NotEqual("", marks.GetError(editor));
			// the window activated again, as when the box closes, keeps the edit and shows no second box
			Assert.Empty(Ui.Meeting(() => Ui.Call(s, "SelectActiveControl")));
			editor.Text = "4";
			Ui.Call(g, "ProcessDataGridViewKey", new KeyEventArgs(Keys.Enter));
			Assert.Equal("", marks.GetError(editor));
			g.CurrentCell = del.Cells[0];
			Ui.Call(g, "ProcessDataGridViewKey", new KeyEventArgs(Keys.F2));
			Assert.Empty(Ui.Meeting(() => Ui.Click(s, "zeileLöschenToolStripMenuItem_Click")));
			Assert.Empty(((DataTable)grid.DataSource).Select("", "", DataViewRowState.ModifiedCurrent));
			// the row marked deleted is neither counted nor written; an empty number field reads back as null
			Assert.Equal(new[] { "Anzahl Datensätze:" + (rows - 1) }, Ui.Texts(() => Ui.Click(s, "datensatzanzahlToolStripMenuItem_Click")));
			string csv = Path.GetTempFileName();
			Ui.Call(s, "GenerateCsv", csv, (DataTable)grid.DataSource);
			Assert.Equal(rows, File.ReadAllLines(csv).Length);
			DataTable n = new DataTable();
			n.Columns.Add("nr", typeof(int));
			n.Rows.Add(DBNull.Value);
			Ui.Call(s, "GenerateCsv", csv, n);
			Ui.Call(s, "ReadCsv", n, csv);
			File.Delete(csv);
			Assert.Equal(2, n.Select().Count(r => r.IsNull(0)));
			Assert.Empty(Ui.Meeting(() => Ui.Click(s, "btn_Save_Click")));

			Assert.Null(Common.MainEnv.dbVert.GetStmtScalar("select company_id from u_sdl_map_company where bnr = 8202"));
			// an emptied Mandant goes in as null: no box at once, the program's warning on Übernehmen
			Ui.ClickCell(g, 1, 0);
			Ui.Call(g, "ProcessDataGridViewKey", new KeyEventArgs(Keys.F2));
			g.EditingControl.Text = "";
			Assert.Empty(Ui.Meeting(() => Ui.Call(g, "ProcessDataGridViewKey", new KeyEventArgs(Keys.Enter))));
			Assert.Contains("Pflichtangaben", Ui.Texts(() => Ui.Click(s, "btn_Save_Click")).Single());
			s.Close();
			Assert.Equal(rows - 1, Convert.ToInt32(Common.MainEnv.dbVert.GetStmtScalar("select count(*) from u_sdl_map_company")));
		}
	}
}
