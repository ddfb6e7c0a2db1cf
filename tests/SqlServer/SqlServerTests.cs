/*
 * Runs the data access helper DbHelper against a server started by stubs/sqlserver.sh, checking
 * the column types, scalars, parameters, procedure outputs, adapter updates, bulk copy and long
 * texts that the program depends on. The fixture finds the script by walking up from the build
 * directory, starts the server and recreates the tables before any test runs. All tests of the
 * class share that one DbHelper and its connection through IClassFixture. The tables persist
 * between tests, so each test that counts rows deletes the rows of its table first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Torderel.Privomex.Custom.CuteBase;
using Xunit;

namespace Tests.SqlServer {
	/// <summary>
	/// Starts the SQL Server stand-in (stubs/sqlserver.sh) and gives the tests a DbHelper on a test
	/// database with tables shaped like the program's, created by T-SQL DDL.
	/// </summary>
	public class SqlServerFixture : IDisposable {
		/// <summary>
		/// Shared by all tests of SqlServerTests and disposed once, after the last of them.
		/// </summary>
		public readonly DbHelper Db;

		public SqlServerFixture() {
			string root = AppDomain.CurrentDomain.BaseDirectory;
			// Each step moves to the parent directory. The trailing slash is trimmed first so that
			// GetDirectoryName drops a directory level and not only the slash.
			while (!File.Exists(Path.Combine(root, "stubs", "sqlserver.sh")))
				root = Path.GetDirectoryName(root.TrimEnd('/'));
			// Waits for the start script to finish and requires exit code 0, so a server that
			// failed to start stops the fixture before any test runs.
			Process p = Process.Start(new ProcessStartInfo("bash", "stubs/sqlserver.sh start") { WorkingDirectory = root, UseShellExecute = false });
			p.WaitForExit();
			Assert.Equal(0, p.ExitCode);
			// The port comes from SQLSTANDIN_PORT, with 14330 when the variable is unset.
			string port = Environment.GetEnvironmentVariable("SQLSTANDIN_PORT") ?? "14330";
			SqlConnection conn = new SqlConnection("Data Source=tcp:127.0.0.1," + port + ";Initial Catalog=SQLSTANDINTESTS;User ID=TORDEREL;Password=x;Encrypt=false");
			// The DMY date format passed here is what the export test relies on when it expects
			// the literal '31.01.2024' to be read as 31 January.
			Db = new DbHelper(conn, null, "SET DATEFORMAT DMY\r\n");
			// These tables are dropped and recreated, so every run starts empty. u_sdl_sequence is
			// only created if missing, so its counters carry over from one run to the next.
			foreach (string t in new[] { "u_sdl_property", "u_sdl_xml", "u_sdl_map_company", "u_sdl_fibu_import", "u_sdl_fibu_export" })
				Db.ExecuteStmt("drop table if exists TORDEREL." + t);
			Db.ExecuteStmt("create table TORDEREL.u_sdl_property (prop_name varchar(64) not null primary key, prop_value varchar(4000) null)");
			Db.ExecuteStmt("create table TORDEREL.u_sdl_xml (id varchar(64) not null primary key, xmltext nvarchar(max) null, "
				+ "ab_excel_vers_major int not null default 0)");
			Db.ExecuteStmt("create table TORDEREL.u_sdl_map_company (bnr int not null, mnr int not null, company_id nvarchar(50) null, "
				+ "company_site_id nvarchar(50) null, primary key (bnr, mnr))");
			Db.ExecuteStmt("create table TORDEREL.u_sdl_fibu_import (umsatz_shkz varchar(32) null, bnr int null, mnr int null, "
				+ "AUTO_LFD_NR int identity(1,1) primary key)");
			Db.ExecuteStmt("create table TORDEREL.u_sdl_fibu_export (auto_lfd_nr int identity(1,1) primary key, company_id varchar(50) null, "
				+ "posting_date datetime null, amount decimal(15,2) null, balance_type int null, booked bit not null default 0)");
			// Procedures are PostgreSQL functions (see the stand-in's notes on the DDL dialect).
			Db.ExecuteStmt("create table if not exists TORDEREL.u_sdl_sequence (seq_name varchar(64) not null primary key, seq_value int not null)");
			// Inserts the sequence with value 1 on its first use and otherwise adds 1, returning
			// the new value in both cases.
			Db.ExecuteStmt("create or replace function torderel.p_sequence_get(p_sequence varchar) returns integer language sql as $$ "
				+ "insert into torderel.u_sdl_sequence as s (seq_name, seq_value) values (p_sequence, 1) "
				+ "on conflict (seq_name) do update set seq_value = s.seq_value + 1 returning seq_value $$");
			// set_config with false keeps the setting for the whole session, not just the current
			// transaction.
			Db.ExecuteStmt("create or replace function torderel.p_set_curr_session_id(p_id integer) returns void language sql as $$ "
				+ "select set_config('torderel.curr_session_id', p_id::text, false) $$");
		}

		public void Dispose() {
			Db.Dispose();
		}
	}

	public class SqlServerTests : IClassFixture<SqlServerFixture> {
		readonly DbHelper db;

		public SqlServerTests(SqlServerFixture f) {
			db = f.Db;
		}

		[Fact]
		public void QueryIntoDataTable_HasSqlServerTypesAndKeys() {
			// Deleting first makes the single inserted row the one that "top 1" returns.
			db.ExecuteStmt("delete from u_sdl_fibu_export");
			db.ExecuteStmt("insert into u_sdl_fibu_export (company_id, posting_date, amount, balance_type, booked) values ('C1', '31.01.2024', 123.4, 2, 1)");
			DataTable t = db.GetDataTable("select top 1 * from TORDEREL.u_sdl_fibu_export");
			// The expected types follow the DDL: the identity column gives int, varchar gives
			// string, datetime gives DateTime, decimal gives decimal, int gives int and bit gives
			// bool.
			Assert.Equal(new[] { typeof(int), typeof(string), typeof(DateTime), typeof(decimal), typeof(int), typeof(bool) },
				t.Columns.Cast<DataColumn>().Select(c => c.DataType).ToArray());
			Assert.True(t.Columns["auto_lfd_nr"].AutoIncrement);
			Assert.Equal(50, t.Columns["company_id"].MaxLength);
			Assert.False(t.Columns["booked"].AllowDBNull);
			DataRow r = t.Rows[0];
			Assert.Equal(new DateTime(2024, 1, 31), (DateTime)r["posting_date"]);
			// decimal(15,2) keeps two decimal places, so 123.4 comes back as 123.40, and the
			// invariant ToString shows the trailing zero.
			Assert.Equal("123.40", ((decimal)r["amount"]).ToString(System.Globalization.CultureInfo.InvariantCulture));
			Assert.True((bool)r["booked"]);

			DataTable keyed = new DataTable();
			// Aliases, including a bracketed one with a space and €, become the column names.
			// AddWithKey still finds the primary key on auto_lfd_nr.
			SqlDataAdapter da = db.GetDataAdapter("select company_id as Firma, [amount] as [Betrag in €], auto_lfd_nr from [TORDEREL].[u_sdl_fibu_export]");
			da.MissingSchemaAction = MissingSchemaAction.AddWithKey;
			da.Fill(keyed);
			Assert.Equal(new[] { "Firma", "Betrag in €", "auto_lfd_nr" }, keyed.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray());
			Assert.Equal(new[] { "auto_lfd_nr" }, keyed.PrimaryKey.Select(c => c.ColumnName).ToArray());
		}

		[Fact]
		public void Scalars_ComeBackAsTheTypesTheCallersCast() {
			db.ExecuteStmt("delete from u_sdl_fibu_import");
			db.ExecuteStmt("insert into u_sdl_fibu_import (umsatz_shkz, bnr, mnr) values ('12345 S', 7, 1)");
			db.ExecuteStmt("insert into u_sdl_fibu_import (umsatz_shkz, bnr, mnr) values ('55 S', 7, 1)");
			// count(*) comes back as int, so the direct cast holds.
			Assert.Equal(2, (int)db.GetStmtScalar("select count(*) from u_sdl_fibu_import"));
			// Trace: left(umsatz_shkz, len-1) drops the final "S", leaving "12345 " and "55 ".
			// Each converts to a decimal, and 12345 + 55 = 12400.
			object sum = db.GetStmtScalar("select sum(convert(decimal,left(umsatz_shkz,len(umsatz_shkz)-1))) as gesums "
				+ "from torderel.u_sdl_fibu_import where bnr=7 and mnr=1 and right(umsatz_shkz,1)='S'");
			Assert.Equal(12400m, (decimal)sum);
			// GetResultColumn returns the first column of every row. Every table is expected to be
			// in the TORDEREL schema.
			string[] tables = db.GetResultColumn("select table_schema + '.' + table_name as fqn from information_schema.tables order by table_schema, table_name");
			Assert.Contains("TORDEREL.u_sdl_fibu_import", tables);
			Assert.All(tables, t => Assert.StartsWith("TORDEREL.", t));
		}

		[Fact]
		public void ParameterisedUpsert_ReportsExactRowCounts() {
			db.ExecuteStmt("delete from u_sdl_property");
			Func<string, string, int> update = (name, value) => {
				SqlCommand cmd = db.GetSqlCommand(" update u_sdl_property  set  prop_value = @PROP_VALUE  where prop_name=@PROP_NAME ");
				cmd.Parameters.AddWithValue("@PROP_VALUE", value);
				cmd.Parameters.AddWithValue("@PROP_NAME", name);
				return cmd.ExecuteNonQuery();
			};
			// An update that matches no row reports 0. That count tells the caller to insert
			// instead.
			Assert.Equal(0, update("fibuSplitAccount", "True"));
			SqlCommand ins = db.GetSqlCommand(" insert into u_sdl_property  (prop_name, prop_value)  values  (@PROP_NAME, @PROP_VALUE)");
			ins.Parameters.AddWithValue("@PROP_NAME", "fibuSplitAccount");
			ins.Parameters.AddWithValue("@PROP_VALUE", "True");
			Assert.Equal(1, ins.ExecuteNonQuery());
			Assert.Equal(1, update("fibuSplitAccount", "False"));
			Assert.Equal("False", db.GetStmtScalar("select prop_value from TORDEREL.u_sdl_property where prop_name='fibuSplitAccount'"));
		}

		[Fact]
		public void StoredProcedure_ReturnsItsOutputParameter() {
			// The procedure is called by its bare name and with parameter names without @. The
			// output parameter NextValue receives the function's result.
			Func<int> next = () => {
				SqlCommand cmd = db.GetSqlCommand("p_sequence_get");
				cmd.CommandType = CommandType.StoredProcedure;
				cmd.Parameters.Add(new SqlParameter("Sequence", SqlDbType.VarChar, 64)).Value = "SessionId";
				SqlParameter so = new SqlParameter("NextValue", SqlDbType.Int) { Direction = ParameterDirection.Output };
				cmd.Parameters.Add(so);
				cmd.ExecuteNonQuery();
				return (int)so.Value;
			};
			int first = next();
			// The counter persists across runs, so only the step of 1 between calls is checked,
			// not an absolute value.
			Assert.Equal(first + 1, next());
			db.ExecuteStmt("exec torderel.p_set_curr_session_id " + first);
			// current_setting returns text, so the id is compared as a string.
			Assert.Equal(first.ToString(), db.GetStmtScalar("select current_setting('torderel.curr_session_id')"));
		}

		[Fact]
		public void DataAdapterWithCommandBuilder_InsertsUpdatesAndDeletes() {
			db.ExecuteStmt("delete from u_sdl_fibu_export");
			// The condition 1=2 fills a table with the schema and no rows. The SqlCommandBuilder
			// attaches itself to the adapter and supplies its insert, update and delete commands,
			// so no reference to it is kept.
			SqlDataAdapter da = db.GetDataAdapter("select * from u_sdl_fibu_export where 1=2");
			new SqlCommandBuilder(da);
			DataTable t = new DataTable();
			da.Fill(t);
			foreach (string c in new[] { "C1", "C2" }) {
				DataRow r = t.NewRow();
				r["company_id"] = c;
				r["posting_date"] = new DateTime(2024, 2, 29, 13, 14, 15, 123);
				// The string is converted to the decimal type of the column when it is assigned.
				r["amount"] = "10.50";
				t.Rows.Add(r);
			}
			Assert.Equal(2, da.Update(t));

			da = db.GetDataAdapter("select * from u_sdl_fibu_export order by auto_lfd_nr");
			new SqlCommandBuilder(da);
			t = new DataTable();
			da.Fill(t);
			t.Rows[0]["amount"] = 99m;
			t.Rows[1].Delete();
			// The count covers one modified row and one deleted row.
			Assert.Equal(2, da.Update(t));
			DataTable after = db.GetDataTable("select company_id, amount from u_sdl_fibu_export");
			Assert.Equal(1, after.Rows.Count);
			Assert.Equal("C1", after.Rows[0]["company_id"]);
			Assert.Equal(99m, after.Rows[0]["amount"]);
		}

		[Fact]
		public void BulkCopy_ConvertsAndLoadsAllRows() {
			db.ExecuteStmt("delete from TORDEREL.u_sdl_map_company");
			DataTable src = new DataTable();
			foreach (string c in new[] { "bnr", "mnr", "company_id" })
				src.Columns.Add(c, typeof(string));
			// The string values are converted by the bulk copy to the int key columns. Mapping the
			// columns by name leaves company_site_id unset.
			src.Rows.Add("4711", "1", "Firma A");
			src.Rows.Add("4711", "2", null);
			using (SqlBulkCopy bulk = new SqlBulkCopy(db.Connection)) {
				bulk.DestinationTableName = "TORDEREL.u_sdl_map_company";
				foreach (DataColumn c in src.Columns)
					bulk.ColumnMappings.Add(c.ColumnName, c.ColumnName);
				bulk.WriteToServer(src);
			}
			DataTable t = db.GetDataTable("select bnr, mnr, company_id from u_sdl_map_company order by mnr");
			Assert.Equal(2, t.Rows.Count);
			// The rows are ordered by mnr, so row 1 is the one with mnr 2.
			Assert.Equal(4711, t.Rows[1]["bnr"]);
			Assert.Equal("Firma A", t.Rows[0]["company_id"]);
			Assert.Equal(DBNull.Value, t.Rows[1]["company_id"]);
		}

		[Fact]
		public void LongText_IsReadBackWholeByGetBlobString() {
			// The text holds 3000 elements, each with an ä, far beyond any short buffer.
			string xslt = "<xsl:stylesheet>" + string.Concat(Enumerable.Range(0, 3000).Select(i => "<x n=\"" + i + "\"/>ä")) + "</xsl:stylesheet>";
			db.ExecuteStmt("delete from u_sdl_xml");
			SqlCommand cmd = db.GetSqlCommand("insert into u_sdl_xml (id,xmltext) values (@id,@xmltext)");
			cmd.Parameters.Add(new SqlParameter("@id", SqlDbType.VarChar)).Value = "By Design V.3.0";
			cmd.Parameters.Add(new SqlParameter("@xmltext", SqlDbType.VarChar)).Value = xslt;
			Assert.Equal(1, cmd.ExecuteNonQuery());
			Assert.Equal(xslt, db.GetBlobString("select xmltext from u_sdl_xml where id = 'By Design V.3.0'"));
			// each row is read from its start, and a read that fails leaves the connection usable
			db.ExecuteStmt("insert into u_sdl_xml (id,xmltext) values ('zwei','kurz')");
			// The two rows are concatenated in id order: "By Design V.3.0" sorts before "zwei".
			Assert.Equal(xslt + "kurz", db.GetBlobString("select xmltext from u_sdl_xml order by id"));
			Assert.ThrowsAny<Exception>(() => db.GetBlobString("select xmltext from u_sdl_xml", 1));
			// Both rows are still there, and the count answers on the same connection after the
			// failed read.
			Assert.Equal(2, (int)db.GetStmtScalar("select count(*) from u_sdl_xml"));
		}

		[Fact]
		public void FailingStatement_RaisesSqlExceptionAndLeavesConnectionUsable() {
			// The server's message names the missing table.
			SqlException e = Assert.Throws<SqlException>(() => db.ExecuteStmt("insert into u_sdl_no_such_table (x) values (1)"));
			Assert.Contains("u_sdl_no_such_table", e.Message);
			Assert.Throws<SqlException>(() => db.GetStmtScalar("select prop_value from u_sdl_property where"));
			// After two failed statements the shared connection still answers.
			Assert.Equal(1, (int)db.GetStmtScalar("select count(*) from (select 1 as x) s"));
		}
	}
}
