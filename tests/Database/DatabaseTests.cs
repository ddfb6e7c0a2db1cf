/*
 * The program's database through the program's own code, on the database the start created from
 * DbSetup (ProgramFixture): settings, templates, sequences and sessions, the log table, the company
 * mapping, the data dictionary and the import metadata of part 002.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.XPath;
using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv;
using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.SapConv.Engine.Controller;
using Torderel.Privomex.Custom.SapConv.Engine.Finance;
using Xunit;

namespace Tests.Database
{
	/// <summary>
	/// Tests in this collection share the fixture's one program database and do not run in parallel
	/// with each other.
	/// </summary>
	[Collection(Tests.Program.ProgramDatabase.Name)]
	public class DatabaseTests
	{
		/// <summary>
		/// The main environment's database helper; every read and write in these tests goes through
		/// it.
		/// </summary>
		private static DbHelper Db { get { return Common.MainEnv.dbVert; } }

		[Fact]
		public void StartCreatesTheDatabaseWithVersionAndTemplates()
		{
			Assert.Equal("2.00", Common.MainEnv.GetDbProperty("_DATABASE_VERSION"));
			Assert.Equal(new[] { "By Design V.2.0", "By Design V.3.0" }, GlobalProperties.FibuTemplates.Keys.OrderBy(k => k));
			FibuTemplateInfo v3 = GlobalProperties.FibuTemplates["By Design V.3.0"];
			Assert.Equal(".xls", v3.fileExt);
			Assert.Equal(14, v3.ab_excel_vers_major);
			// The setting that names the empty source for SAP vouchers must be one of the loaded
			// templates.
			Assert.Contains(Common.settings.fibuSapVoucherEmptySource, GlobalProperties.FibuTemplates.Keys);
			Assert.Contains("xsl:stylesheet", Db.GetBlobString("select xmltext from u_sdl_xml where id = 'By Design V.3.0'"));
		}

		[Fact]
		public void SetDbPropertyInsertsThenUpdatesAndStoresNull()
		{
			Common.MainEnv.SetDbProperty("t5Prop", "a");
			Common.MainEnv.SetDbProperty("t5Prop", "b");
			Assert.Equal("b", Common.MainEnv.GetDbProperty("t5Prop"));
			Common.MainEnv.SetDbProperty("t5Prop", null);
			Assert.Null(Common.MainEnv.GetDbProperty("t5Prop"));
			// Writing the same name twice keeps a single row, and that row holds the last value. A
			// stored null reads back as null, just like a name that was never written.
			Assert.Equal(1, (int)Db.GetStmtScalar("select count(*) from u_sdl_property where prop_name = 't5Prop'"));
			Assert.Null(Common.MainEnv.GetDbProperty("t5Missing"));
		}

		[Fact]
		public void SettingsWrittenToTheDatabaseAreReadBack()
		{
			// Settings live in the shared database, so the finally block restores the prefix to
			// empty and writes it back for the other tests.
			try
			{
				Common.settings.fibuAccountPrefix = "T5";
				PropertyDictionary.WriteSettingsDb(Common.MainEnv);
				// Changing the value in memory before reading proves that the read takes it from
				// the database.
				Common.settings.fibuAccountPrefix = "unsaved";
				PropertyDictionary.ReadSettingsDb(Common.MainEnv);
				Assert.Equal("T5", Common.settings.fibuAccountPrefix);
			}
			finally
			{
				Common.settings.fibuAccountPrefix = "";
				PropertyDictionary.WriteSettingsDb(Common.MainEnv);
			}
		}

		[Fact]
		public void WriteSettingsDbSkipsASettingTheTableRefusesAndWritesTheRest()
		{
			// The test expects the table to refuse a 65-character name. WriteSettingsDb has to
			// skip that entry and still write t5After after it.
			PropertyDictionary.GetEnv(new string('k', 65), "refused: the name is too long");
			PropertyDictionary.GetEnv("t5After", "written");
			PropertyDictionary.WriteSettingsDb(Common.MainEnv);
			Assert.Equal("written", Common.MainEnv.GetDbProperty("t5After"));
			PropertyDictionary.ReadSettingsDb(Common.MainEnv);
		}

		[Fact]
		public void SessionsDrawTheNextSequenceValueAndSetItOnTheConnection()
		{
			int first = CommandProcessor.GetSequenceNext(Db, "t5Seq");
			Assert.Equal(first + 1, CommandProcessor.GetSequenceNext(Db, "t5Seq"));
			FibuParameter fp = new FibuParameter();
			Common.CmdProcessor.StartSession(fp);
			// StartSession draws from the SessionId sequence, so the next draw is one higher. It
			// also sets the id as the connection setting torderel.curr_session_id, which
			// PostgreSQL's current_setting reads back as text.
			Assert.Equal(fp.SessionId + 1, CommandProcessor.GetSequenceNext(Db, "SessionId"));
			Assert.Equal(fp.SessionId.ToString(), Db.GetStmtScalar("select current_setting('torderel.curr_session_id')"));
		}

		[Fact]
		public void TrackerStoresRowsAndCountsWarningsAndErrors()
		{
			Tracker t = new Tracker(Db, Common.MainEnv.log);
			// Session -505 tags this tracker's rows so that the query below finds only them.
			t.setTrack(-505, "t5", 1234, 56, 7, null);
			t.addTrack(Severity.WARNING, "warn");
			t.addTrack(Severity.ERROR, "err", "bad", 3, "u_sdl_fibu_import", "konto");
			t.addTrack(Facility.USER, Severity.ERROR, "xml", "v", "Node", "/a/b");
			t.addAudit("audit");
			// an entry the table refuses is left out and does not stop the next one
			Db.ExecuteStmt("alter table u_sdl_protokoll add constraint t5_refused check (hinweise <> 'refused')");
			try
			{
				t.addTrack(Severity.ERROR, "refused");
				t.addTrack(Severity.WARNING, "after");
			}
			finally
			{
				Db.ExecuteStmt("alter table u_sdl_protokoll drop constraint t5_refused");
			}
			// Warnings are "warn" and "after". Errors are "err" and the user-facility entry. The
			// refused error is neither stored nor counted.
			Assert.Equal(2, t.CountWarnings);
			Assert.Equal(2, t.CountErrors);
			DataTable rows = Db.GetDataTable("select grad, err_source_column, err_xml_path, username, bnr from u_sdl_protokoll where session_id = -505 order by auto_lfd_nr");
			// The five stored rows in order: warning 20, error 30, user error 30, audit -1,
			// warning 20.
			Assert.Equal(new object[] { 20, 30, 30, -1, 20 }, rows.Rows.Cast<DataRow>().Select(r => r["grad"]));
			Assert.Equal("konto", rows.Rows[1]["err_source_column"]);
			Assert.Equal("/a/b", rows.Rows[2]["err_xml_path"]);
			// The audit row, the fourth, carries the logged-in user's name.
			Assert.Equal(Common.Nuko.UserName, rows.Rows[3]["username"]);
			Assert.Equal(1234, rows.Rows[0]["bnr"]);
		}

		[Fact]
		public void CompanyMappingIsLearnedFoundAndGuessedFromTheFileName()
		{
			FinHelper fh = new FinHelper(Db, Common.MainEnv.log);
			// A second company learned for the same pair replaces the first. The quote in "O'C2"
			// has to survive the SQL round trip.
			fh.LearnCompanyMapping(4711, 12, "C1");
			fh.LearnCompanyMapping(4711, 12, "O'C2");
			Assert.Equal("O'C2", fh.GetSapKeys(4711, 12));
			int bnr, mnr;
			Assert.True(fh.FindSapSite("O'C2", out bnr, out mnr));
			Assert.Equal(new[] { 4711, 12 }, new[] { bnr, mnr });
			Assert.False(fh.FindSapSite("none", out bnr, out mnr));
			// "4711_12_…" yields bnr 4711 and mnr 12, and so the mapped company. The pair 4711/13
			// has no mapping, and a name without numbers matches nothing; both give null.
			Assert.Equal("O'C2", fh.FibuGuessKeysFromFileName("4711_12_buchungen.txt", out bnr, out mnr));
			Assert.Null(fh.FibuGuessKeysFromFileName("4711_13.txt", out bnr, out mnr));
			Assert.Null(fh.FibuGuessKeysFromFileName("export.txt", out bnr, out mnr));
		}

		[Fact]
		public void DataDictionaryDescribesTheTablesOfTheSchema()
		{
			Assert.Contains("u_sdl_map_company", Db.GetTableNames("TORDEREL"));
			Dictionary<string, TableDescriptor> tables = new Dictionary<string, TableDescriptor>();
			new ColumnMappingFactory().fillByServerInfo(tables, Db, "TORDEREL", new[] { "u_sdl_map_company" });
			TableDescriptor td = tables["u_sdl_map_company"];
			// The mapping table has six columns, and mnr is the second column of its primary key.
			Assert.Equal(6, td.Columns.Count);
			ColumnDescriptor mnr = (ColumnDescriptor)td.Columns["mnr"];
			Assert.True(mnr.IsPrimaryKey);
			Assert.Equal(2, mnr.PkOrdinal);
			Assert.Equal("int", mnr.DataType);
			ColumnDescriptor company = (ColumnDescriptor)td.Columns["company_id"];
			Assert.False(company.IsPrimaryKey);
			Assert.True(company.IsNullable);
			// MaxLength gives the bare length, while DataType includes it, as "varchar(50)".
			Assert.Equal(50, company.MaxLength);
			Assert.Equal("varchar(50)", company.DataType);
			// a unique key gives no primary key order
			Db.ExecuteStmt("create table t21_keys (id int not null primary key, code varchar(10) null unique)");
			try
			{
				new ColumnMappingFactory().fillByServerInfo(tables, Db, "TORDEREL", new[] { "t21_keys" });
				Assert.False(((ColumnDescriptor)tables["t21_keys"].Columns["code"]).IsPrimaryKey);
			}
			finally
			{
				Db.ExecuteStmt("drop table t21_keys");
			}
		}

		[Fact]
		public void NodeSetReaderReadsAndInsertsAlongTheImportMetadata()
		{
			// The root row has no destination table; its node name "Export" only forms the first
			// step of the child's path.
			Db.ExecuteStmt("insert into u_sdl_sap_meta_import_tables (src_id, parent_src_id, dest_table, tbl_node_name) values ('t5root', null, null, 'Export')");
			Db.ExecuteStmt("insert into u_sdl_sap_meta_import_tables (src_id, parent_src_id, dest_table, tbl_node_name) values ('t5map', 't5root', 'u_sdl_map_company', 'Firma')");
			// Rows of type A are read from Firma's attributes and rows of type E from its child
			// elements, as the XML below has them.
			Db.ExecuteStmt("insert into u_sdl_sap_meta_import_columns (src_id, dest_column, required, node_name, node_type, data_type, is_selektor) values ('t5map', 'bnr', 1, 'bnr', 'A', 'int', 1)");
			Db.ExecuteStmt("insert into u_sdl_sap_meta_import_columns (src_id, dest_column, node_name, node_type, data_type, is_selektor) values ('t5map', 'mnr', 'mnr', 'A', 'int', 1)");
			Db.ExecuteStmt("insert into u_sdl_sap_meta_import_columns (src_id, dest_column, node_name, node_type, data_type, max_value) values ('t5map', 'company_id', 'Name', 'E', 'varchar', '50')");
			// A column with enabled 0 gets no mapping, which is why only three fields come back.
			Db.ExecuteStmt("insert into u_sdl_sap_meta_import_columns (src_id, dest_column, node_name, node_type, enabled) values ('t5map', 'payroll_group_id', 'off', 'E', 0)");

			NodeSetReader reader = new NodeSetReaderFactory(Db).GetNodeSetReader("t5map");
			NodeMapping[] maps = reader.NodeMappingSet.NodeMappings;
			Assert.Equal("u_sdl_map_company", reader.NodeMappingSet.DestTableName);
			Assert.Equal(new[] { "bnr", "company_id", "mnr" }, maps.Select(m => m.dstField).OrderBy(f => f));
			// The absolute path joins the parent's node name with the child's: /Export/Firma.
			Assert.All(maps, m => Assert.Equal("/Export/Firma", m.absPath));
			Assert.True(maps.Single(m => m.dstField == "bnr").isSelector);

			XPathNavigator nav = new XPathDocument(new System.IO.StringReader("<Firma bnr=\"4712\" mnr=\"9\"><Name>Nord</Name></Firma>")).CreateNavigator();
			// This positions the navigator on the Firma element, the segment that readSegment
			// reads.
			nav.MoveToFirstChild();
			string[] values = reader.readSegment(nav, new Dictionary<string, string>());
			Db.ExecuteStmt(reader.GetInsertSql(values));
			// The generated insert lands in the mapping table, so reading the pair 4712/9 back
			// gives the Name element's text.
			Assert.Equal("Nord", new FinHelper(Db, Common.MainEnv.log).GetSapKeys(4712, 9));
		}
	}
}
