/*
 * The grid window (DataGridFormEx over DataGridForm and DataGridControl) on a table of the
 * program's database: edits are saved where the mode allows them, closing with unsaved edits
 * asks first, the table goes out and comes back as tab-separated text and as an insert script, and
 * a duplicated row keeps its values.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv;
using Tests.Program;
using Xunit;

namespace Tests.Windows
{
	[Collection(ProgramDatabase.Name)]
	public class GridWindowTests : IDisposable
	{
		const string Sql = "select bnr, mnr, company_id from u_sdl_map_company where bnr = 8101";

		public GridWindowTests()
		{
			Common.MainEnv.dbVert.ExecuteStmt("insert into u_sdl_map_company (bnr, mnr, company_id) values (8101, 1, 'ALT')");
		}

		public void Dispose()
		{
			Common.MainEnv.dbVert.ExecuteStmt("delete from u_sdl_map_company where bnr = 8101");
		}

		private static DataGridFormEx Open(EditMode mode)
		{
			var f = new DataGridFormEx(new SqlCommand(Sql, Common.MainEnv.dbVert.Connection), mode);
			f.Show();
			return f;
		}

		[Fact]
		public void EditableWindowWarnsOnCloseAndSavesTheEdit()
		{
			Common.MainEnv.dbVert.ExecuteStmt("insert into u_sdl_map_company (bnr, mnr, company_id) values (8101, 2, 'ZWEI')");
			DataGridFormEx f = Open(EditMode.AllowChangeValues | EditMode.AddToOpenFormsList);
			// the grid's new row, clicked from the first row, its edit begun by a second click and left
			// untouched, leaves no row behind
			DataGridView g = Ui.Get<DataGridControl>(f, "dataGridControl").dataGridView;
			Ui.ClickCell(g, 2, g.NewRowIndex);
			Ui.ClickCell(g, 2, g.NewRowIndex);
			Ui.ClickCell(g, 2, 0);
			Assert.Equal(new[] { 2, 3 }, new[] { Ui.Table(f).Select().Length, g.Rows.Count });
			// two rows typed one after the other into the new row show no box and both stay
			Assert.Empty(Ui.Meeting(() =>
			{
				Ui.ClickCell(g, 0, g.NewRowIndex);
				foreach (string text in new[] { "8101", "3", "DREI", "8101", "4", "VIER" })
				{
					Ui.Call(g, "ProcessDataGridViewKey", new KeyEventArgs(Keys.F2));
					g.EditingControl.Text = text;
					Ui.Call(g, "ProcessDataGridViewKey", new KeyEventArgs(Keys.Tab));
				}
			}));
			Assert.Equal(new[] { 4, 5 }, new[] { Ui.Table(f).Select().Length, g.Rows.Count });
			Ui.Table(f).Rows[0]["company_id"] = "NEU";

			Assert.Equal(new[] { "Achtung" }, Ui.Meeting(() => f.Close()));
			Assert.True(f.Visible);

			Assert.Single(Ui.Meeting(() => Ui.Click(f, "btn_Save_Click")));
			Assert.False(f.Visible);
			Assert.Equal(new[] { "NEU", "DREI", "VIER" }, new[] { 1, 3, 4 }.Select(m => Common.MainEnv.dbVert.GetStmtScalar("select company_id from u_sdl_map_company where bnr = 8101 and mnr = " + m)));
		}

		[Fact]
		public void ViewWindowNeitherWarnsNorSaves()
		{
			DataGridFormEx f = Open(EditMode.LockLayout | EditMode.AddToOpenFormsList);
			Ui.Table(f).Rows[0]["company_id"] = "NEU";

			Assert.Empty(Ui.Meeting(() => f.Close()));
			Assert.False(f.Visible);
			Ui.Get<DataGridControl>(f, "dataGridControl").Save();
			Assert.Equal("ALT", Common.MainEnv.dbVert.GetStmtScalar("select company_id from u_sdl_map_company where bnr = 8101"));
		}

		[Fact]
		public void DuplicatedRowKeepsItsValuesAndNull()
		{
			DataGridFormEx f = Open(EditMode.BatchInsert);
			DataGridControl c = Ui.Get<DataGridControl>(f, "dataGridControl");
			Ui.Table(f).Rows[0]["company_id"] = DBNull.Value;
			c.dataGridView.Rows[0].Selected = true;
			c.DuplicateCurrentRows();
			Assert.Equal(new[] { "8101 1 True", "8101 1 True" }, Ui.Table(f).Select().Select(r => r[0] + " " + r[1] + " " + (r[2] == DBNull.Value)));
		}

		[Fact]
		public void TableGoesOutAndComesBackAsTabSeparatedTextAndAsInsertScript()
		{
			DataGridFormEx f = Open(EditMode.BatchInsert);
			DataTable t = Ui.Table(f);
			string csv = Path.GetTempFileName(), sql = Path.GetTempFileName();
			try
			{
				Ui.Call(f, "GenerateCsv", csv, t);
				File.WriteAllText(csv, File.ReadAllText(csv).Replace("ALT", "CSV") + "8101\t2\tCSV\n");
				Ui.Call(f, "ClearDataTable", t);
				Ui.Call(f, "ReadCsv", t, csv);
				// after the load the grid shows the loaded rows, and the rows marked deleted are neither written nor counted
				Assert.Equal(new object[] { 1, 2 }, Ui.Get<DataGridControl>(f, "dataGridControl").dataGridView.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[1].Value));
				Ui.Call(f, "GenerateCsv", csv, t);
				Ui.Call(f, "GenerateSql", sql, t);

				Assert.Equal(new[] { "bnr\tmnr\tcompany_id", "8101\t1\tCSV", "8101\t2\tCSV" }, File.ReadAllLines(csv));
				Assert.Equal("INSERT INTO GridTable ( bnr, mnr, company_id) VALUES (8101, 2, 'CSV');", File.ReadAllLines(sql)[1]);
				Assert.Equal(new[] { "8101 1 CSV", "8101 2 CSV" }, t.Select().Select(r => r[0] + " " + r[1] + " " + r[2]));
				Assert.Equal(new[] { "Anzahl Datensätze:2" }, Ui.Texts(() => Ui.Click(f, "datensatzanzahlToolStripMenuItem_Click")));
				Assert.Single(Ui.Meeting(() => Ui.Click(f, "btn_Save_Click")));
				Assert.Equal("CSV", Common.MainEnv.dbVert.GetStmtScalar("select company_id from u_sdl_map_company where bnr = 8101"));

				// an empty number cell goes out as an empty field and comes back as null, and a decimal
				// comes back whole in a table of a comma culture
				DataTable n = new DataTable();
				n.Locale = new System.Globalization.CultureInfo("de-DE");
				n.Columns.Add("nr", typeof(int));
				n.Columns.Add("betrag", typeof(decimal));
				n.Rows.Add(DBNull.Value, 123.45m);
				Ui.Call(f, "GenerateCsv", csv, n);
				Ui.Call(f, "ReadCsv", n, csv);
				Assert.Equal(new object[] { DBNull.Value, 123.45m, DBNull.Value, 123.45m }, n.Select().SelectMany(r => r.ItemArray));

				// a table of text columns takes no row from the header line
				DataTable s = new DataTable();
				s.Columns.Add("name");
				s.Rows.Add("Nord");
				Ui.Call(f, "GenerateCsv", csv, s);
				Ui.Call(f, "ReadCsv", s, csv);
				Assert.Equal(new object[] { "Nord", "Nord" }, s.Select().Select(r => r[0]));

				// bool, GUID and byte columns go into the script as literals SQL Server takes
				DataTable b = new DataTable("T");
				b.Columns.Add("ok", typeof(bool));
				b.Columns.Add("id", typeof(Guid));
				b.Columns.Add("raw", typeof(byte[]));
				b.Rows.Add(true, Guid.Empty, new byte[] { 1, 171 });
				Ui.Call(f, "GenerateSql", sql, b);
				Assert.Equal(new[] { "INSERT INTO T ( ok, id, raw) VALUES (1, '00000000-0000-0000-0000-000000000000', 0x01AB);" }, File.ReadAllLines(sql));
			}
			finally
			{
				File.Delete(csv);
				File.Delete(sql);
			}
		}
	}
}
