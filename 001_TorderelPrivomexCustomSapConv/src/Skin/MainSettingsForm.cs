/*
 * Shows and saves the converter's settings in a three-tab dialog whose values live in
 * Common.settings. The constructor takes the log, the database helper and the two parameter
 * objects from Program.TheMainForm, fills each tab from the settings, and then removes the
 * maintenance tab from view. Saving writes the tabs back in a fixed order, then refreshes the log
 * level and the Fibu and main parameters from the settings it has just written. The client-mapping
 * grid reads u_sdl_map_company over the shared connection and can be exported to, or replaced
 * from, XML or tab-separated files. Maintenance handlers open further forms on database tables and
 * save or restore the configuration in the log file's folder.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Text;
using System.Collections.Generic;

using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv.Engine.Controller;
using Torderel.Privomex.Custom.SapConv.Engine.Finance;


namespace Torderel.Privomex.Custom.SapConv.Skin 
{
	public class MainSettingsForm : Form
	{
		/// <summary>
		/// Main parameter object taken from the main form's command processor; updateCurrentParams
		/// refills it from the settings after each save or restore.
		/// </summary>
		MainParameter _mp;
		/// <summary>
		/// Fibu parameter object taken from the main form's Fibu environment; it is refilled
		/// together with _mp.
		/// </summary>
		FibuParameter _fp;
        ILog _log;
        /// <summary>
        /// Database helper shared with the main form; its open Connection backs every SqlCommand
        /// and reader this dialog creates.
        /// </summary>
        DbHelper _dbVert;
		BindingSource _bdSrc;
		

		#region Zu generierende Designer - Felder

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.TabControl tcSettings;
		private System.Windows.Forms.TabPage tbpCommon;
		private System.Windows.Forms.TabPage tbpFinancial;
		private System.Windows.Forms.TabPage tbpMaintenance;
		private System.Windows.Forms.Button btn_Cancel;
		private System.Windows.Forms.Button btn_Help;
		private System.Windows.Forms.Button btn_OK;
		private System.Windows.Forms.Button btn_Save;
		private System.Windows.Forms.TextBox t_appLogFileFull;
		private System.Windows.Forms.TextBox t_cvDbConnect;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox t_fibu_SplitAccount;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TextBox t_fibuAccountSuffix;
		private System.Windows.Forms.TextBox t_fibuAccountPrefix;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox t_fibuSapCommitCode;
		private System.Windows.Forms.TextBox t_fibuHeadNoteTextTemplate;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox t_fibuSapAccountingTypeCode;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox ck_appAllowDbEdit;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.TextBox t_SapSetOfBooks;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.TextBox t_fibuSapBusinessTransactionTypeCode;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ComboBox cb_fibuSapVoucherVersion;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ComboBox cb_ExcelCompleteAction;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.Button btn_mntDbStateRestore;
		private System.Windows.Forms.Button btn_mntDbStateSave;
		private System.Windows.Forms.Button btn_mntc_EditXmlBlob;
		private System.Windows.Forms.Button btn_mntc_OpenTable;
		private System.Windows.Forms.ListBox lb_mntc_TableNames;
		private System.Windows.Forms.ComboBox cb_appLogLevel;
		private System.Windows.Forms.Label label18;
		private System.Windows.Forms.Label label22;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.RadioButton opt_fibuSplitAll;
		private System.Windows.Forms.Label label21;
		private System.Windows.Forms.RadioButton opt_fibuSplitSpcl;
		private System.Windows.Forms.RadioButton opt_fibuSplitNever;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox t_costSpaceReplace;
		private ValiDataGrid dgc_mandantStamm;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.Button btn_DetachDb;
		private System.Windows.Forms.ToolStripMenuItem zeileLöschenToolStripMenuItem;
		private System.Windows.Forms.Button btn_ShowProt;
		private System.Windows.Forms.Button btn_SaveXml;
		private System.Windows.Forms.Button btn_LoadXml;
		private System.Windows.Forms.Button btn_ExportCsv;
		private System.Windows.Forms.Button btn_ImportCsv;
		private System.Windows.Forms.ToolStripMenuItem zeileAnfügenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem datensatzanzahlToolStripMenuItem;

		#endregion

		#region Konstruktoren

		public MainSettingsForm()
		{
			//
			// Required for Designer support
			//
			InitializeComponent();

			// The handlers are attached after InitializeComponent because the grid control and its
			// inner DataGridView exist only from then on.
			var dgv = dgc_mandantStamm.dataGridView;
			dgc_mandantStamm.KeyPressFilterHandler += new ValiDataGrid.KeyPressFilter(dgc_mandantStamm_KeyPressFilterHandler);
			dgv.DataError += new DataGridViewDataErrorEventHandler(dataGridView_DataError);
		
			// The shared objects must be taken before the populate calls, since populateMaint
			// reads through _dbVert and the grid setup uses its connection.
			_log = Program.TheMainForm._log;
			_dbVert = Program.TheMainForm._dbVert;
			_fp = Program.TheMainForm.FibuEnv.Parameter;
			_mp = Program.TheMainForm.CmdProc.MainEnv.MainParam;

			populateCommon ();
			populateFibu ();
			populateMaint ();
			// Setting opt_fibuSplitSpcl.Checked in populateFibu raises CheckedChanged only when
			// the value changes. When it stays false the handler never runs, so the account box is
			// enabled or disabled explicitly here.
			t_fibu_SplitAccount.Enabled = opt_fibuSplitSpcl.Checked;

			// im Produktionsbetrieb Standard-Einstellungen nicht bearbeitbar
			tcSettings.TabPages.Remove(tbpMaintenance);
		}

		#endregion

		#region Event-Handler

		/// <summary>
		/// Limits typing in the client-mapping grid by column index, in the column order of the
		/// grid's query. Index 0 allows up to 7 digits, 1 up to 5 digits and 2 up to 50 characters.
		/// Indexes 3 to 5 have their own text limits, and any other index passes unfiltered. An
		/// exception inside the checks is logged, and because e.Handled is then not set, the key
		/// goes through.
		/// </summary>
		void dgc_mandantStamm_KeyPressFilterHandler(object sender, KeyPressEventArgs e, string val, int colIdx, int rowIdx)
		{
			try
			{
				int maxLen;
				switch (colIdx)
				{
					case 0 :
						maxLen = 7; // BNR
						proofNumeric(e, val, maxLen); 
						break;
					case 1 :
						maxLen = 5; // MNR
						proofNumeric(e, val, maxLen); 
						break;
					case 2 :
						maxLen = 50; // company_id
						proofText(e, val, maxLen); 
						break;
					case 3 :
						maxLen = 2;	// 	torderel_program_version 
						proofText(e, val, maxLen); 
						break;
					case 4 :
						maxLen = 50; // torderel_client_name
						proofText(e, val, maxLen); 
						break;
					case 5 :
						maxLen = 80; // torderel_kokr
						proofText(e, val, maxLen); 
						break;

				}
			}
			catch (Exception ex)
			{
				_log.Error(this, "dgc_mandantStamm_KeyPressFilterHandler", ex);
			}
		}

		/// <summary>
		/// Accepts any key while val is shorter than maxLen; at full length every key except tab
		/// and backspace is swallowed. Example with maxLen 2: val "A" accepts 'B', while val "AB"
		/// rejects 'C'.
		/// </summary>
		void proofText(KeyPressEventArgs e, string val, int maxLen)
		{
			// Backspace und Tab erlauben
			if (e.KeyChar == 9 || e.KeyChar == 8)
				return;

			// alle Zeichen erlaubt, wenn Platz vorhanden
			if (string.IsNullOrEmpty(val) || val.Length < maxLen)
				return;

			// Eingabe ignorieren
			e.Handled = true;

		}

		/// <summary>
		/// Accepts a digit only while val is shorter than maxLen. Tab and backspace always pass,
		/// and every other character, control keys included, is swallowed. Example with maxLen 7:
		/// "123456" accepts '7', "1234567" rejects '8', and 'x' is rejected at any length.
		/// </summary>
		void proofNumeric (KeyPressEventArgs e, string val, int maxLen)
		{
			// Backspace und Tab erlauben
			if (e.KeyChar == 9 || e.KeyChar == 8)
				return;

			// alle Ziffern erlaubt, wenn Platz vorhanden
			if (e.KeyChar == '0' ||
				e.KeyChar == '1' ||
				e.KeyChar == '2' ||
				e.KeyChar == '3' ||
				e.KeyChar == '4' ||
				e.KeyChar == '5' ||
				e.KeyChar == '6' ||
				e.KeyChar == '7' ||
				e.KeyChar == '8' ||
				e.KeyChar == '9' ) 
			{
				if (string.IsNullOrEmpty(val) || val.Length < maxLen)
					return;
			}

			// Eingabe ignorieren
			e.Handled = true;
		}

		/// <summary>
		/// Shows the grid's data error in a message box. ThrowException is left false, so the grid
		/// does not rethrow the exception after this handler returns.
		/// </summary>
		void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			MessageBox.Show (e.Exception.Message, "Mandantenstamm-Bearbeitung", 
				MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private void dgc_MandantStamm_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{


		}

		#endregion

		#region Populate/Save

		/// <summary>
		/// Registerkarte 'Allgemeine Angaben' mit Werten vorbelegen
		/// </summary>
		void populateCommon ()
		{
			// The grid query runs first. The two path boxes are disabled in the layout, so they
			// only display their settings and are not written back on save.
			populateDgvMandantStamm ();
			t_cvDbConnect.Text = Common.settings.appDatabaseFileFullConverter;
			ck_appAllowDbEdit.Checked = Common.settings.appAllowDbEdit;
			t_appLogFileFull.Text = Common.settings.appLogFileFull;
		}

		/// <summary>
		/// Registerkarte 'Allgemeine Angaben' speichern
		/// </summary>
		/// <returns></returns>
		private bool saveCommon ()
		{
			try
			{
                // Writes the grid's changes through the grid control. If this throws, the
                // exception is logged and false is returned, which makes the OK and Übernehmen
                // buttons show their warning.
                dgc_mandantStamm.Save();

				Common.settings.appAllowDbEdit  = ck_appAllowDbEdit.Checked;
				return true;
			}
			catch (Exception ex)
			{
				_log.Error(this, "saveCommon", ex);
			}

			return false;
		}

		/// <summary>
		/// Registerkarte 'Finanzbuchhaltung' mit Werten vorbelegen
		/// </summary>
		void populateFibu()
		{
			// Both radio buttons sit in groupBox1, so checking one unchecks the other. If both
			// settings are true, opt_fibuSplitSpcl, which is set second, stays checked. The never
			// option is derived from the other two and is not stored; saveFibu records it as both
			// flags false.
			opt_fibuSplitAll.Checked = Common.settings.fibuSplitAllEntries;
			opt_fibuSplitSpcl.Checked = Common.settings.fibuVoraussBeitragSchuld;
			t_fibu_SplitAccount.Text = Common.settings.fibuSplitAccount;
			
			opt_fibuSplitNever.Checked = ! opt_fibuSplitSpcl.Checked && ! opt_fibuSplitAll.Checked;

			t_fibuHeadNoteTextTemplate.Text   = Common.settings.fibuHeadNotePattern;
			// The stored index selects Excel schließen (0), Excel minimieren (1) or keine Aktion
			// (2). A value below -1 or above 2 makes SelectedIndex throw
			// ArgumentOutOfRangeException.
			cb_ExcelCompleteAction.SelectedIndex = Common.settings.fibuExcelCompleteAction;
			
			t_fibuAccountPrefix.Text    = Common.settings.fibuAccountPrefix;
			t_fibuAccountSuffix.Text    = Common.settings.fibuAccountSuffix;

			t_fibuSapCommitCode.Text    = Common.settings.fibuSapCommitCode;
			t_fibuSapAccountingTypeCode.Text			= Common.settings.fibuSapAccountingTypeCode;
			t_fibuSapBusinessTransactionTypeCode.Text	= Common.settings.fibuSapBusinessTransactionTypeCode;
			t_SapSetOfBooks.Text		= Common.settings.fibuSapSetOfBooks;


			// The combo box is sorted, so the templates appear ordered by their display text,
			// whatever the dictionary's order.
			this.cb_fibuSapVoucherVersion.Items.Clear ();
			foreach (var item in All.GlobalProperties.FibuTemplates.Values)
			{
				this.cb_fibuSapVoucherVersion.Items.Add ( item );
			}
			// In DropDownList style, setting Text selects the exactly matching item. That raises
			// SelectedValueChanged and runs the Excel version check while the dialog is still
			// being built.
			cb_fibuSapVoucherVersion.Text = Common.settings.fibuSapVoucherEmptySource;

		}

		/// <summary>
		/// Registerkarte 'Finanzbuchhaltung' speichern
		/// </summary>
		void saveFibu()
		{

			// Only the index is stored, so reordering the combo box's item list would change the
			// meaning of saved values.
			Common.settings.fibuExcelCompleteAction = cb_ExcelCompleteAction.SelectedIndex;
			Common.settings.fibuVoraussBeitragSchuld = opt_fibuSplitSpcl.Checked;
			Common.settings.fibuSapVoucherEmptySource = cb_fibuSapVoucherVersion.Text;
			Common.settings.fibuAccountPrefix = t_fibuAccountPrefix.Text;
			Common.settings.fibuAccountSuffix = t_fibuAccountSuffix.Text;
			Common.settings.fibuSapAccountingTypeCode = t_fibuSapAccountingTypeCode.Text;
			Common.settings.fibuSapBusinessTransactionTypeCode = t_fibuSapBusinessTransactionTypeCode.Text;
			Common.settings.fibuSapSetOfBooks = t_SapSetOfBooks.Text;
			Common.settings.fibuSplitAccount = t_fibu_SplitAccount.Text;
			Common.settings.fibuSplitAllEntries = opt_fibuSplitAll.Checked;
			Common.settings.fibuSapCommitCode = t_fibuSapCommitCode.Text;
			Common.settings.fibuHeadNotePattern = t_fibuHeadNoteTextTemplate.Text;
			Common.settings.appAllowDbEdit = ck_appAllowDbEdit.Checked;

		}


		private void populateMaint ()
		{
            lb_mntc_TableNames.Items.Clear();

            // Lists every table and view in the database as schema.table, ordered by schema and
            // then by name. These qualified names feed mntcOpenTableForm and the two map queries.
            // An error while reading rows is logged, and the entries already read stay in the
            // list.
            using (var dr = _dbVert.GetDataReader("select table_schema + '.' + table_name as fqn from information_schema.tables order by table_schema, table_name"))
			{
				try
				{
					while (dr.Read())
					{
                        lb_mntc_TableNames.Items.Add(dr.GetString(0));
					}



				}
				catch (Exception ex)
				{
					_log.Error(this, "populateMaint.lb_mntc", ex);
				}
			}

			// Protokollierungen
			cb_appLogLevel.Text = Common.settings.appLogMinLevel;
			t_costSpaceReplace.Text = Common.settings.costSpaceReplace;

        }


		/// <summary>
		/// Registerkarte 'Wartung' speichern
		/// </summary>
		void saveMaint()
		{
			Common.settings.costSpaceReplace = t_costSpaceReplace.Text;
			Common.settings.appLogMinLevel = cb_appLogLevel.Text;

        }

		void populateDgvMandantStamm ()
		{
			try
			{
                // Widths and lengths are matched by position to the three query columns: Berater
                // 56 pixels and 7 characters, Mandant 56 and 5, Firma 96 and 50. The lengths are
                // the same as those in the key filter.
                int [] widths =  new int [] { 56, 56, 96 };
                string sql = "select bnr as Berater, mnr as Mandant, company_id as Firma  from u_sdl_map_company";
                int[] lenghts = new int[] { 7, 5, 50 };

                populateDataGridControl(dgc_mandantStamm, sql, EditMode.BatchInsert, widths, lenghts);
			}
			catch (Exception ex)
            {
                _log.Error (this, "populateDgvMandantStamm", ex);
			}
		}

        void populateDataGridControl (DataGridControl dgc, string sql, EditMode mode, int[] widths, int[] lenghts)
        {
            // The command is built on the helper's shared connection, and the grid control
            // receives it through setupData.
            var cmd = new SqlCommand(
                    sql,
                    _dbVert.Connection);

            dgc.GridEditMode = mode;

            // Damit die ComboBoxColumn bearbeitbar bleibt, darf RowHeadersVisible nicht auf false() gesetzt werden.
            dgc.dataGridView.RowHeadersWidth = 20;

            dgc.setupData(cmd);
            // Column widths and lengths are applied after setupData, which supplies the grid's
            // data.
            dgc.setupColWidths(widths, lenghts);
        }

		#endregion

		#region Handler für Schaltflächen unten

		/// <summary>
		/// Applies the settings but keeps the dialog open. A failed save shows a warning and leaves
		/// every entered value in place.
		/// </summary>
		private void btn_Save_Click(object sender, EventArgs e)
		{
			// Tab speichern
			if (! this.Save())
			{
				MessageBox.Show (	"Die Daten konnten nicht gespeichert werden. Möglicherweie fehlen Pflichtangaben (BNR, MNR, Firma, Abr.Kreis) " +
									"oder es wurden doppelte Schlüssel eingeben. \r\n", 
					"Mandantenstamm-Bearbeitung", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// saveCommon runs first and decides the return value, but saveFibu and saveMaint run in
		/// every case. Fibu and maintenance values are therefore stored even when the grid could
		/// not be saved. updateCurrentParams must come after the three save calls, since it reads
		/// the settings they have just written.
		/// </summary>
		bool Save ()
		{
			// Einstellungen sichern
			bool changed = saveCommon ();
			saveFibu ();
			saveMaint ();

			updateCurrentParams ();

			return changed;
		}


		void updateCurrentParams ()
		{
			// Protokollierungsgrad übernehmen
			var sev = LogBase.getSeverityCode (Common.settings.appLogMinLevel);
			// getSeverityCode turns the stored level text into a Severity. When it yields
			// Severity.Null, the minimum severity falls back to Info, so the log level is never
			// set to Null.
			Log.instance.MinSeverity = sev == Severity.Null ? Severity.Info : sev;

			// The Fibu and main parameter objects are refilled from Common.settings after every
			// save and after a restored configuration.
			CommandProcessor.populateFibuParamsFromSettings (_fp);
			CommandProcessor.populateMainParamsFromSettings (_mp);
		}

		private void lb_mntc_TableNames_DoubleClick(object sender, EventArgs e)
		{
            // The list box Text is the selected entry, a schema-qualified name such as TORDEREL.name.
            mntcOpenTableForm (lb_mntc_TableNames.Text);
        }

		private void mntcOpenTableForm (string tableName)
		{
            try
			{
				// The table name is bracket-quoted before it is placed in the statement, because a
				// table name cannot be passed as a SqlCommand parameter.
				var sql = "select * from " + quoteTableName (tableName);
				// The flags combine, so the opened form allows both inserting and deleting rows.
				var md = EditMode.BatchInsert | EditMode.Delete;

				var f = new DataGridFormEx (new SqlCommand (sql, _dbVert.Connection), md);
                f.Text = "Tabelle " + tableName;
				f.Show ();
			}
			catch (Exception ex)
			{
				_log.Error (this, "mntcOpenTableForm", ex);
			}
		}

		/// <summary>
		/// Splits at the first dot only, wraps each part in brackets and doubles any closing
		/// bracket inside it. For example, TORDEREL.abc gives [TORDEREL].[abc], a]b gives [a]]b], and
		/// x.y.z gives [x].[y.z].
		/// </summary>
		string quoteTableName (string tableName)
		{
			var parts = tableName.Split (new char [] { '.' }, 2);
			for (int i = 0; i < parts.Length; ++i)
				parts [i] = "[" + parts [i].Replace ("]", "]]") + "]";
			return string.Join (".", parts);
		}


		private void btn_Cancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Closes only after a successful save; otherwise the warning is shown and the dialog stays
		/// open for correction.
		/// </summary>
		private void btn_OK_Click(object sender, EventArgs e)
		{
			// Tab speichern
			if (this.Save())
			{
				this.Close();
			}
			else
			{
				MessageBox.Show (	"Die Daten konnten nicht gespeichert werden. Möglicherweie fehlen Pflichtangaben (BNR, MNR, Firma, Abr.Kreis) " +
									"oder es wurden doppelte Schlüssel eingeben. \r\n", 
					"Mandantenstamm-Bearbeitung", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void btn_Help_Click(object sender, EventArgs e)
		{
			Help.ShowHelp(
				this, 
				@"Content\Onlinehelp.chm");
		}

		#endregion

		#region Handler aus Expertenversion


		private void btn_mntc_OpenTable_Click(object sender, EventArgs e)
		{
			mntcOpenTableForm (lb_mntc_TableNames.Text);
		}

		private void MainSettingsForm_KeyDown(object sender, KeyEventArgs e)
		{


		}

        /// <summary>
        /// Writes the grid's DataTable to the chosen file with DataTable.WriteXml, without its
        /// schema. If DataSource is not a DataTable, the cast gives null, and the exception that
        /// follows leads to the error box.
        /// </summary>
        private void btn_SaveXml_Click(object sender, EventArgs e)
		{
            try
            {
                SaveFileDialog dlg = new SaveFileDialog ();

                if (DialogResult.OK != dlg.ShowDialog())
                    return;

                var path = dlg.FileName;
                DataTable dtbl = dgc_mandantStamm.DataSource as DataTable;
                dtbl.WriteXml(path);
            }
            catch (Exception)
            {
				MessageBox.Show (	"Die Tabelle konnte nicht in XML-Form gespeichert werden.", "XML-Export", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void btn_LoadXml_Click(object sender, EventArgs e)
		{
            try
            {
	            OpenFileDialog dlg = new OpenFileDialog ();
	            if (DialogResult.OK != dlg.ShowDialog())
	                return;

                var path = dlg.FileName;
	            DataTable dtbl = dgc_mandantStamm.DataSource as DataTable;
                // Existing rows are cleared before ReadXml, so the file replaces the grid's
                // contents instead of adding to them.
                ClearDataTable(dtbl);
	            dtbl.ReadXml(path);
            }
			catch (Exception)
			{
				MessageBox.Show (	"Die Datei konnte nicht geladen werden.", "XML-Import", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

        /// <summary>
        /// Walks from the last row to the first. Delete removes rows added since loading from the
        /// collection at once, which would shift the indices of later rows. Rows loaded from the
        /// database are only marked Deleted and stay in the collection until the changes are
        /// accepted.
        /// </summary>
        void ClearDataTable (DataTable dtbl)
        {
            // Alle Zeilen loeschen
            for (int i=dtbl.Rows.Count-1; i >= 0; --i)
            {
                dtbl.Rows[i].Delete();
            }
        }

        private void btn_ExportCsv_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog dlg = new SaveFileDialog ();

                if (DialogResult.OK != dlg.ShowDialog())
                    return;

                var path = dlg.FileName;
                DataTable dtbl = dgc_mandantStamm.DataSource as DataTable;
                GenerateCsv(path, dtbl);
            }
            catch (Exception ex)
            {
                _log.Error(this, "btn_ExportCsv_Click", ex);
                MessageBox.Show (	"Die Tabelle konnte nicht in CSV-Form gespeichert werden.", "CSV-Import", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        private void btn_ImportCsv_Click(object sender, EventArgs e)
        {
            try
	        {		        
	            OpenFileDialog dlg = new OpenFileDialog ();
	            if (DialogResult.OK != dlg.ShowDialog())
	                return;

                var path = dlg.FileName;
                DataTable dtbl = dgc_mandantStamm.DataSource as DataTable;
                ClearDataTable(dtbl);
                ReadCsv(dtbl, path);
	        }
			catch (Exception ex)
			{
                _log.Error(this, "btn_ImportCsv_Click", ex);
                MessageBox.Show (	"Die Datei konnte nicht geladen werden.", "CSV-Import", 
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}        
        }

        /// <summary>
        /// Writes a header line of column names, then one line per row, with fields separated by
        /// tabs. DBNull becomes an empty field, and strings and dates are wrapped in strMarkFs.
        /// Dates use yyyy-MM-dd HH:mm:ss, and decimal and double values get a dot as decimal
        /// separator, so 12,5 under a German culture is written as 12.5.
        /// </summary>
        void GenerateCsv (string dstFile, DataTable dtbl)
        {
            char fldSep = '\t';

            string strMarkFs="";
            using (StreamWriter sw = new StreamWriter (dstFile))
			{
                StringBuilder line = new StringBuilder ();
				int colCnt = dtbl.Columns.Count;

                for (int i=0; i < colCnt; ++i)
                {
                    DataColumn dcol = dtbl.Columns[i];
                    if (i > 0)
                        line.Append(fldSep);
                    line.Append( dcol.ColumnName);
                }

                sw.WriteLine (line.ToString());

                var sb = new StringBuilder ();
				foreach (DataRow dr in dtbl.Rows)
				{
                    if (dr.RowState == DataRowState.Deleted)
                        continue;
                    // Resetting Length reuses one builder for every row.
                    sb.Length = 0;

					for (int i=0; i < colCnt; ++i)
					{
						DataColumn dcol = dtbl.Columns[i];
                        object cellValue = dr.ItemArray[i];
                        string val = "";
                        if (DBNull.Value.Equals (cellValue))
                            val = "";
                        else
                        {
                            switch (dcol.DataType.FullName)
                            {
                                case "System.String" :
                                    val = strMarkFs + cellValue + strMarkFs;
                                    break;
                                case "System.DateTime" :
                                    val = strMarkFs + ((DateTime)cellValue).ToString ("yyyy-MM-dd HH:mm:ss") + strMarkFs;
                                    break;
                                case "System.Decimal" :
                                case "System.Double" :
                                    val = cellValue.ToString().Replace(',', '.');
                                    break;
                                default :
                                    val = cellValue.ToString();
                                    break;
                            }
                        }

                        if (i > 0)
                            sb.Append(fldSep);
                        sb.Append(val);
					}

                    sw.WriteLine (sb.ToString());
				}
			}
        }

        void ReadCsv (DataTable dtbl, string srcFile)
        {
            char fldSep = '\t';
			using (StreamReader sr = new StreamReader (srcFile))
			{
                int iRead = 0, iRow = 0;

				while (true)
				{
					var line = sr.ReadLine ();
					if (line == null)
						break;

                    iRow++;

					var flds = line.Split (fldSep);
					int fldCnt = flds.Length;

                    int colCnt = dtbl.Columns.Count;
                    object [] vals = new object [colCnt];
                    for (int i=0; i < colCnt; ++i)
                    {
                        // an empty field is the null that GenerateCsv wrote
                        if (i < fldCnt && flds [i] != "")
	                        vals [i] = flds [i];
                        else
	                        vals [i] = DBNull.Value;
                    }

                    try
                    {
	                    dtbl.Rows.Add (vals);
	                    iRead++;
                    }
                    catch 
                    {
                        // 1. Zeile darf verweigert werden (Header), aber nicht weitere Zeilen
                        if (iRow > 1)
                            throw;
                    }
				}
			}
        }

        private void datensatzanzahlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Select() leaves out the rows marked Deleted by an import and not yet saved.
            var dt = (DataTable)dgc_mandantStamm.DataSource;
            MessageBox.Show("Anzahl Datensätze:" + dt.Select().Length, "Manantenstamm", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion

        

        

        private void btn_DetachDb_Click(object sender, EventArgs e)
        {
            // The database name shown comes from the shared connection. Any answer other than Yes
            // returns without a change.
            var dbName = _dbVert.Connection.Database;

			if (MessageBox.Show(
				"Wollen Sie die Datenbankdatei " + dbName + " vom MS-SQL Server abkoppeln ?\r\n" + 
				"Die Datenbank wird dann erst wieder beim nächsten Start dieses Programms verfügbar sein.",
				"Datenbank abkoppeln", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}


			// Confirming sets only the appAutoDetachDb setting; this method sends no command to
			// the server.
			Common.settings.appAutoDetachDb = true;
		}

		private void btn_mntDbStateRestore_Click(object sender, EventArgs e)
		{
			try
			{
                // The configuration folder is the directory of the Fibu environment's log file, so
                // save and restore use the same place.
                var dir = Path.GetDirectoryName(Program.TheMainForm.FibuEnv.LogFileName);

				DbMigrateSupport.loadCustomState(_dbVert, dir);

				// Parameters are refreshed from the loaded settings before the tabs are filled
				// again. The three populate calls run the grid and table-list queries again.
				updateCurrentParams ();
				MessageBox.Show("Konfiguration wurde aus Verzeichnis " + dir + " geladen",
					"Konfiguration laden", MessageBoxButtons.OK, MessageBoxIcon.Information);

				populateCommon ();
				populateFibu ();
				populateMaint ();
			}
			catch (Exception ex)
			{
				MessageBox.Show("Laden ist fehlgeschlagen.\r\n", "Konfiguration laden", MessageBoxButtons.OK, MessageBoxIcon.Error);
				_log.Error (this, "btn_mntDbStateRestore_Click", ex);
			}
		}

		private void btn_mntDbStateSave_Click(object sender, EventArgs e)
		{
			try
			{
                var dir = Path.GetDirectoryName (Program.TheMainForm.FibuEnv.LogFileName);

                // Properties sichern
                All.PropertyDictionary.WriteSettingsDb (Common.MainEnv);

				// The property dictionary is written to the database first, and then
				// saveCustomState writes to the folder that restore reads from. A failure in
				// either step is logged and shown, and the success message is skipped.
				DbMigrateSupport.saveCustomState(_dbVert, dir);

				MessageBox.Show("Konfiguration wurde ins Verzeichnis " + dir + " gespeichert",
					"Konfiguration speichern", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Die Datei konnte nicht gespeichert werden.\r\n", "Konfiguration speichern", MessageBoxButtons.OK, MessageBoxIcon.Error);
				_log.Error (this, "btn_mntDbStateSave_Click", ex);
			}

		}

		private void btn_mntc_EditXmlBlob_Click(object sender, EventArgs e)
		{
			try
			{
				// The transformer form is shown modeless on the shared helper, so the settings
				// dialog stays usable while it is open.
				var f = new FeedTextTable (_dbVert);
				f.Show ();
			}
			catch (Exception ex)
			{
				_log.Error (this, "btn_mntc_EditXmlBlob_Click", ex);
			}
		}

		private void btn_mntc_PyroInputMap_Click(object sender, EventArgs e)
		{
            var tbl = lb_mntc_TableNames.Text;
            // List entries are schema-qualified, but dest_table is compared with a bare name, so a
            // leading TORDEREL. is cut off: TORDEREL.abc becomes abc. Names in other
            // schemas are used unchanged.
            if (tbl.StartsWith ("TORDEREL."))
                tbl = tbl.Substring ("TORDEREL.".Length);

            const string cmdText = @" select dest_table, dest_column, node_name 
		                    , rel_xpath, TORDEREL.f_sap_metaabsolutePath(t.src_id) absolute 
		               from 
                            u_sdl_sap_meta_import_tables t 
		                    inner join 
                            u_sdl_sap_meta_import_columns c 
		                    on 
                                t.src_id = c.src_id 
		              where 
                            dest_table = @tbl";

            var cmd = new SqlCommand (cmdText, _dbVert.Connection);
            // The table name is passed as a parameter rather than joined into the statement.
            cmd.Parameters.AddWithValue ("@tbl", tbl);

            var f = new DataGridForm (cmd, EditMode.Query);
            f.Show ();
		}

		private void btn_mntc_PyroOutputMap_Click(object sender, EventArgs e)
		{
            var tbl = lb_mntc_TableNames.Text;
            // Uses the same prefix handling as the input map, here compared with lohn_tab_name#map
            // in TORDEREL.u_sdl_lodas_metainfo.
            if (tbl.StartsWith ("TORDEREL."))
                tbl = tbl.Substring ("TORDEREL.".Length);

            const string cmdText = @"select 
				lohn_tab_name#map cvt_tbl, lohn_feld_name#map cvt_feld, 
                tabname lod_tbl, feld_kurzname lod_feld from 
	                TORDEREL.u_sdl_lodas_metainfo 
                where 
	                lohn_tab_name#map = @tbl";

            var cmd = new SqlCommand (cmdText, _dbVert.Connection);
            cmd.Parameters.AddWithValue ("@tbl", tbl);

            var f = new DataGridForm (cmd, EditMode.Query);
            f.Show ();
        }

        private void dgc_mandantStamm_Validating(object sender, CancelEventArgs e)
        {

        }

        private void zeileAnfügenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dgc_mandantStamm.AddNewRow();
        }

        private void zeileLöschenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            dgc_mandantStamm.RemoveCurrentRow();
        }

		private void btn_ShowProt_Click(object sender, EventArgs e)
		{
			Program.TheMainForm.ShowSomeProt ("Gesamtprotokoll", -1, -1);
		}

		private void opt_fibuSplitSpcl_CheckedChanged(object sender, EventArgs e)
		{
			// The account box is editable only while the special option is selected, but saveFibu
			// stores its text in every case.
			t_fibu_SplitAccount.Enabled = opt_fibuSplitSpcl.Checked;
		}

		private void t_fibu_SplitAccount_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Allows up to 8 digits, the same limit as the box's MaxLength.
			proofNumeric (e, t_fibu_SplitAccount.Text, 8);
		}

		private void cb_fibuSapVoucherVersion_Validating(object sender, CancelEventArgs e)
		{
            return;
		}

		private void cb_fibuSapVoucherVersion_SelectedValueChanged(object sender, EventArgs e)
		{
			// The cast relies on populateFibu having added only All.FibuTemplateInfo items. No
			// selection gives null and the missing-template message.
			All.FibuTemplateInfo templ = (All.FibuTemplateInfo)cb_fibuSapVoucherVersion.SelectedItem;

			string message = null;
			if (templ == null)
			{
				message = "Die SAP-Vorlage muss angegeben werden";
			}
			else
			{
				// A template needs a newer Excel when its major version is higher, or when the
				// major is equal and its minor is higher. With Excel 15.0, a template requiring
				// 15.1 or 16.x gives the message, while one requiring 15.0 or 14.x does not. The
				// message only informs: the selection is kept and saved.
				if (templ.ab_excel_vers_major == Common.ExcelVersionMajor && 
					templ.ab_excel_vers_minor > Common.ExcelVersionMinor)
				{
					message = "Die SAP-Vorlage '" + templ.id + "' benötigt Microsoft Excel in der Version " + templ.ab_excel;
				}

				if (templ.ab_excel_vers_major > Common.ExcelVersionMajor)
				{
					message = "Die SAP-Vorlage '" + templ.id + "' benötigt Microsoft Excel in der Version " + templ.ab_excel;
				}
			}

			if (message != null)
			{
				MessageBox.Show(message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}


		#region Vom Windows Form Designer generierter Code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					// Disposing components also releases contextMenuStrip1, which was created with
					// that container.
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainSettingsForm));
			this.tcSettings = new System.Windows.Forms.TabControl();
			this.tbpCommon = new System.Windows.Forms.TabPage();
			this.dgc_mandantStamm = new Torderel.Privomex.Custom.SapConv.Skin.ValiDataGrid();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.zeileLöschenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.zeileAnfügenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.datensatzanzahlToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.btn_SaveXml = new System.Windows.Forms.Button();
			this.btn_LoadXml = new System.Windows.Forms.Button();
			this.btn_ExportCsv = new System.Windows.Forms.Button();
			this.btn_ImportCsv = new System.Windows.Forms.Button();
			this.label22 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.t_appLogFileFull = new System.Windows.Forms.TextBox();
			this.t_cvDbConnect = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tbpFinancial = new System.Windows.Forms.TabPage();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label13 = new System.Windows.Forms.Label();
			this.t_SapSetOfBooks = new System.Windows.Forms.TextBox();
			this.label12 = new System.Windows.Forms.Label();
			this.t_fibuSapBusinessTransactionTypeCode = new System.Windows.Forms.TextBox();
			this.label7 = new System.Windows.Forms.Label();
			this.t_fibuSapCommitCode = new System.Windows.Forms.TextBox();
			this.t_fibuHeadNoteTextTemplate = new System.Windows.Forms.TextBox();
			this.label6 = new System.Windows.Forms.Label();
			this.t_fibuSapAccountingTypeCode = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.opt_fibuSplitAll = new System.Windows.Forms.RadioButton();
			this.label21 = new System.Windows.Forms.Label();
			this.opt_fibuSplitSpcl = new System.Windows.Forms.RadioButton();
			this.opt_fibuSplitNever = new System.Windows.Forms.RadioButton();
			this.cb_ExcelCompleteAction = new System.Windows.Forms.ComboBox();
			this.label14 = new System.Windows.Forms.Label();
			this.cb_fibuSapVoucherVersion = new System.Windows.Forms.ComboBox();
			this.label8 = new System.Windows.Forms.Label();
			this.t_fibu_SplitAccount = new System.Windows.Forms.TextBox();
			this.label11 = new System.Windows.Forms.Label();
			this.t_fibuAccountSuffix = new System.Windows.Forms.TextBox();
			this.t_fibuAccountPrefix = new System.Windows.Forms.TextBox();
			this.label10 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.ck_appAllowDbEdit = new System.Windows.Forms.CheckBox();
			this.tbpMaintenance = new System.Windows.Forms.TabPage();
			this.btn_ShowProt = new System.Windows.Forms.Button();
			this.btn_DetachDb = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.t_costSpaceReplace = new System.Windows.Forms.TextBox();
			this.btn_mntDbStateRestore = new System.Windows.Forms.Button();
			this.btn_mntDbStateSave = new System.Windows.Forms.Button();
			this.btn_mntc_EditXmlBlob = new System.Windows.Forms.Button();
			this.btn_mntc_OpenTable = new System.Windows.Forms.Button();
			this.lb_mntc_TableNames = new System.Windows.Forms.ListBox();
			this.cb_appLogLevel = new System.Windows.Forms.ComboBox();
			this.label18 = new System.Windows.Forms.Label();
			this.btn_Cancel = new System.Windows.Forms.Button();
			this.btn_Help = new System.Windows.Forms.Button();
			this.btn_OK = new System.Windows.Forms.Button();
			this.btn_Save = new System.Windows.Forms.Button();
			this.tcSettings.SuspendLayout();
			this.tbpCommon.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.tbpFinancial.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tbpMaintenance.SuspendLayout();
			this.SuspendLayout();
			// 
			// tcSettings
			// 
			this.tcSettings.Controls.Add(this.tbpCommon);
			this.tcSettings.Controls.Add(this.tbpFinancial);
			this.tcSettings.Controls.Add(this.tbpMaintenance);
			this.tcSettings.Location = new System.Drawing.Point(22, 22);
			this.tcSettings.Margin = new System.Windows.Forms.Padding(13, 13, 13, 5);
			this.tcSettings.Name = "tcSettings";
			this.tcSettings.SelectedIndex = 0;
			this.tcSettings.Size = new System.Drawing.Size(537, 523);
			this.tcSettings.TabIndex = 0;
			// 
			// tbpCommon
			// 
			this.tbpCommon.Controls.Add(this.dgc_mandantStamm);
			this.tbpCommon.Controls.Add(this.btn_SaveXml);
			this.tbpCommon.Controls.Add(this.btn_LoadXml);
			this.tbpCommon.Controls.Add(this.btn_ExportCsv);
			this.tbpCommon.Controls.Add(this.btn_ImportCsv);
			this.tbpCommon.Controls.Add(this.label22);
			this.tbpCommon.Controls.Add(this.groupBox3);
			this.tbpCommon.Location = new System.Drawing.Point(4, 22);
			this.tbpCommon.Margin = new System.Windows.Forms.Padding(10);
			this.tbpCommon.Name = "tbpCommon";
			this.tbpCommon.Padding = new System.Windows.Forms.Padding(3);
			this.tbpCommon.Size = new System.Drawing.Size(529, 497);
			this.tbpCommon.TabIndex = 0;
			this.tbpCommon.Text = "Allgemeine Angaben";
			this.tbpCommon.UseVisualStyleBackColor = true;
			// 
			// dgc_mandantStamm
			// 
			this.dgc_mandantStamm.ContextMenuStrip = this.contextMenuStrip1;
			this.dgc_mandantStamm.GridEditMode = Torderel.Privomex.Custom.CuteBase.EditMode.Query;
			this.dgc_mandantStamm.IsDirty = false;
			this.dgc_mandantStamm.Location = new System.Drawing.Point(25, 40);
			this.dgc_mandantStamm.Name = "dgc_mandantStamm";
			this.dgc_mandantStamm.Size = new System.Drawing.Size(479, 265);
			this.dgc_mandantStamm.TabIndex = 10;
			this.dgc_mandantStamm.Validating += new System.ComponentModel.CancelEventHandler(this.dgc_mandantStamm_Validating);
			// 
			// btn_SaveXml, btn_LoadXml, btn_ExportCsv, btn_ImportCsv
			// 
			this.btn_SaveXml.Location = new System.Drawing.Point(25, 311);
			this.btn_SaveXml.Name = "btn_SaveXml";
			this.btn_SaveXml.Size = new System.Drawing.Size(113, 23);
			this.btn_SaveXml.TabIndex = 11;
			this.btn_SaveXml.Text = "XML speichern";
			this.btn_SaveXml.Click += new System.EventHandler(this.btn_SaveXml_Click);
			this.btn_LoadXml.Location = new System.Drawing.Point(147, 311);
			this.btn_LoadXml.Name = "btn_LoadXml";
			this.btn_LoadXml.Size = new System.Drawing.Size(113, 23);
			this.btn_LoadXml.TabIndex = 12;
			this.btn_LoadXml.Text = "XML laden";
			this.btn_LoadXml.Click += new System.EventHandler(this.btn_LoadXml_Click);
			this.btn_ExportCsv.Location = new System.Drawing.Point(269, 311);
			this.btn_ExportCsv.Name = "btn_ExportCsv";
			this.btn_ExportCsv.Size = new System.Drawing.Size(113, 23);
			this.btn_ExportCsv.TabIndex = 13;
			this.btn_ExportCsv.Text = "Export (Tab)";
			this.btn_ExportCsv.Click += new System.EventHandler(this.btn_ExportCsv_Click);
			this.btn_ImportCsv.Location = new System.Drawing.Point(391, 311);
			this.btn_ImportCsv.Name = "btn_ImportCsv";
			this.btn_ImportCsv.Size = new System.Drawing.Size(113, 23);
			this.btn_ImportCsv.TabIndex = 14;
			this.btn_ImportCsv.Text = "Import (Tab)";
			this.btn_ImportCsv.Click += new System.EventHandler(this.btn_ImportCsv_Click);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zeileAnfügenToolStripMenuItem,
            this.zeileLöschenToolStripMenuItem,
            this.datensatzanzahlToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(147, 70);
			// 
			// zeileAnfügenToolStripMenuItem
			// 
			this.zeileAnfügenToolStripMenuItem.Name = "zeileAnfügenToolStripMenuItem";
			this.zeileAnfügenToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
			this.zeileAnfügenToolStripMenuItem.Text = "Zeile anfügen";
			this.zeileAnfügenToolStripMenuItem.Click += new System.EventHandler(this.zeileAnfügenToolStripMenuItem_Click);
			// 
			// datensatzanzahlToolStripMenuItem
			// 
			this.datensatzanzahlToolStripMenuItem.Name = "datensatzanzahlToolStripMenuItem";
			this.datensatzanzahlToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
			this.datensatzanzahlToolStripMenuItem.Text = "Datensatzanzahl";
			this.datensatzanzahlToolStripMenuItem.Click += new System.EventHandler(this.datensatzanzahlToolStripMenuItem_Click);
			// 
			// zeileLöschenToolStripMenuItem
			// 
			this.zeileLöschenToolStripMenuItem.Name = "zeileLöschenToolStripMenuItem";
			this.zeileLöschenToolStripMenuItem.Size = new System.Drawing.Size(146, 22);
			this.zeileLöschenToolStripMenuItem.Text = "Zeile löschen";
			this.zeileLöschenToolStripMenuItem.Click += new System.EventHandler(this.zeileLöschenToolStripMenuItem_Click);
			// 
			// label22
			// 
			this.label22.AutoSize = true;
			this.label22.Location = new System.Drawing.Point(22, 22);
			this.label22.Margin = new System.Windows.Forms.Padding(22, 22, 22, 0);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(167, 13);
			this.label22.TabIndex = 0;
			this.label22.Text = "Mandantenzuordnung bearbeiten:";
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.groupBox3.Controls.Add(this.t_appLogFileFull);
			this.groupBox3.Controls.Add(this.t_cvDbConnect);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Location = new System.Drawing.Point(15, 345);
			this.groupBox3.Margin = new System.Windows.Forms.Padding(22, 0, 22, 22);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(489, 123);
			this.groupBox3.TabIndex = 9;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Datenpfadinformationen";
			// 
			// t_appLogFileFull
			// 
			this.t_appLogFileFull.Enabled = false;
			this.t_appLogFileFull.Location = new System.Drawing.Point(13, 90);
			this.t_appLogFileFull.Margin = new System.Windows.Forms.Padding(10, 5, 10, 10);
			this.t_appLogFileFull.Name = "t_appLogFileFull";
			this.t_appLogFileFull.Size = new System.Drawing.Size(463, 20);
			this.t_appLogFileFull.TabIndex = 1;
			// 
			// t_cvDbConnect
			// 
			this.t_cvDbConnect.Enabled = false;
			this.t_cvDbConnect.Location = new System.Drawing.Point(13, 39);
			this.t_cvDbConnect.Margin = new System.Windows.Forms.Padding(10, 5, 10, 3);
			this.t_cvDbConnect.Name = "t_cvDbConnect";
			this.t_cvDbConnect.Size = new System.Drawing.Size(463, 20);
			this.t_cvDbConnect.TabIndex = 0;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(10, 72);
			this.label4.Margin = new System.Windows.Forms.Padding(10, 10, 3, 0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(108, 13);
			this.label4.TabIndex = 6;
			this.label4.Text = "Speicherort Logdatei:";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(9, 21);
			this.label3.Margin = new System.Windows.Forms.Padding(10, 5, 3, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(109, 13);
			this.label3.TabIndex = 5;
			this.label3.Text = "Datenpfad Konverter:";
			// 
			// tbpFinancial
			// 
			this.tbpFinancial.Controls.Add(this.groupBox2);
			this.tbpFinancial.Controls.Add(this.groupBox1);
			this.tbpFinancial.Controls.Add(this.ck_appAllowDbEdit);
			this.tbpFinancial.Location = new System.Drawing.Point(4, 22);
			this.tbpFinancial.Name = "tbpFinancial";
			this.tbpFinancial.Size = new System.Drawing.Size(529, 497);
			this.tbpFinancial.TabIndex = 1;
			this.tbpFinancial.Text = "Finanzbuchhaltung";
			this.tbpFinancial.UseVisualStyleBackColor = true;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label13);
			this.groupBox2.Controls.Add(this.t_SapSetOfBooks);
			this.groupBox2.Controls.Add(this.label12);
			this.groupBox2.Controls.Add(this.t_fibuSapBusinessTransactionTypeCode);
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.t_fibuSapCommitCode);
			this.groupBox2.Controls.Add(this.t_fibuHeadNoteTextTemplate);
			this.groupBox2.Controls.Add(this.label6);
			this.groupBox2.Controls.Add(this.t_fibuSapAccountingTypeCode);
			this.groupBox2.Controls.Add(this.label5);
			this.groupBox2.Location = new System.Drawing.Point(22, 22);
			this.groupBox2.Margin = new System.Windows.Forms.Padding(22, 22, 22, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Padding = new System.Windows.Forms.Padding(0);
			this.groupBox2.Size = new System.Drawing.Size(485, 168);
			this.groupBox2.TabIndex = 0;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Kopfdaten SAP-Vorlage";
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new System.Drawing.Point(10, 21);
			this.label13.Margin = new System.Windows.Forms.Padding(10, 0, 5, 0);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(64, 13);
			this.label13.TabIndex = 22;
			this.label13.Text = "Hinweistext:";
			// 
			// t_SapSetOfBooks
			// 
			this.t_SapSetOfBooks.Location = new System.Drawing.Point(145, 48);
			this.t_SapSetOfBooks.Margin = new System.Windows.Forms.Padding(5, 10, 0, 0);
			this.t_SapSetOfBooks.MaxLength = 10;
			this.t_SapSetOfBooks.Name = "t_SapSetOfBooks";
			this.t_SapSetOfBooks.Size = new System.Drawing.Size(108, 20);
			this.t_SapSetOfBooks.TabIndex = 1;
			this.t_SapSetOfBooks.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new System.Drawing.Point(10, 141);
			this.label12.Margin = new System.Windows.Forms.Padding(10, 0, 5, 0);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(67, 13);
			this.label12.TabIndex = 20;
			this.label12.Text = "Vorgangsart:";
			// 
			// t_fibuSapBusinessTransactionTypeCode
			// 
			this.t_fibuSapBusinessTransactionTypeCode.Location = new System.Drawing.Point(145, 138);
			this.t_fibuSapBusinessTransactionTypeCode.Margin = new System.Windows.Forms.Padding(0, 10, 0, 10);
			this.t_fibuSapBusinessTransactionTypeCode.MaxLength = 10;
			this.t_fibuSapBusinessTransactionTypeCode.Name = "t_fibuSapBusinessTransactionTypeCode";
			this.t_fibuSapBusinessTransactionTypeCode.Size = new System.Drawing.Size(108, 20);
			this.t_fibuSapBusinessTransactionTypeCode.TabIndex = 4;
			this.t_fibuSapBusinessTransactionTypeCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(10, 111);
			this.label7.Margin = new System.Windows.Forms.Padding(10, 0, 5, 0);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(86, 13);
			this.label7.TabIndex = 8;
			this.label7.Text = "Abschlussschritt:";
			// 
			// t_fibuSapCommitCode
			// 
			this.t_fibuSapCommitCode.Location = new System.Drawing.Point(145, 108);
			this.t_fibuSapCommitCode.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.t_fibuSapCommitCode.MaxLength = 10;
			this.t_fibuSapCommitCode.Name = "t_fibuSapCommitCode";
			this.t_fibuSapCommitCode.Size = new System.Drawing.Size(108, 20);
			this.t_fibuSapCommitCode.TabIndex = 3;
			this.t_fibuSapCommitCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// t_fibuHeadNoteTextTemplate
			// 
			this.t_fibuHeadNoteTextTemplate.Location = new System.Drawing.Point(145, 18);
			this.t_fibuHeadNoteTextTemplate.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.t_fibuHeadNoteTextTemplate.MaxLength = 40;
			this.t_fibuHeadNoteTextTemplate.Name = "t_fibuHeadNoteTextTemplate";
			this.t_fibuHeadNoteTextTemplate.Size = new System.Drawing.Size(108, 20);
			this.t_fibuHeadNoteTextTemplate.TabIndex = 0;
			this.t_fibuHeadNoteTextTemplate.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(10, 51);
			this.label6.Margin = new System.Windows.Forms.Padding(10, 0, 5, 0);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(125, 13);
			this.label6.TabIndex = 5;
			this.label6.Text = "Rechnungslegungswerk:";
			// 
			// t_fibuSapAccountingTypeCode
			// 
			this.t_fibuSapAccountingTypeCode.Location = new System.Drawing.Point(145, 78);
			this.t_fibuSapAccountingTypeCode.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.t_fibuSapAccountingTypeCode.MaxLength = 10;
			this.t_fibuSapAccountingTypeCode.Name = "t_fibuSapAccountingTypeCode";
			this.t_fibuSapAccountingTypeCode.Size = new System.Drawing.Size(108, 20);
			this.t_fibuSapAccountingTypeCode.TabIndex = 2;
			this.t_fibuSapAccountingTypeCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(10, 81);
			this.label5.Margin = new System.Windows.Forms.Padding(10, 0, 5, 0);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(49, 13);
			this.label5.TabIndex = 3;
			this.label5.Text = "Belegart:";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.opt_fibuSplitAll);
			this.groupBox1.Controls.Add(this.label21);
			this.groupBox1.Controls.Add(this.opt_fibuSplitSpcl);
			this.groupBox1.Controls.Add(this.opt_fibuSplitNever);
			this.groupBox1.Controls.Add(this.cb_ExcelCompleteAction);
			this.groupBox1.Controls.Add(this.label14);
			this.groupBox1.Controls.Add(this.cb_fibuSapVoucherVersion);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.t_fibu_SplitAccount);
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Controls.Add(this.t_fibuAccountSuffix);
			this.groupBox1.Controls.Add(this.t_fibuAccountPrefix);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Location = new System.Drawing.Point(22, 212);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(22);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(0);
			this.groupBox1.Size = new System.Drawing.Size(485, 221);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Konverter-Einstellungen";
			// 
			// opt_fibuSplitAll
			// 
			this.opt_fibuSplitAll.AutoSize = true;
			this.opt_fibuSplitAll.Location = new System.Drawing.Point(145, 136);
			this.opt_fibuSplitAll.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
			this.opt_fibuSplitAll.Name = "opt_fibuSplitAll";
			this.opt_fibuSplitAll.Size = new System.Drawing.Size(108, 17);
			this.opt_fibuSplitAll.TabIndex = 4;
			this.opt_fibuSplitAll.TabStop = true;
			this.opt_fibuSplitAll.Text = "Alle Sätze splitten";
			this.opt_fibuSplitAll.UseVisualStyleBackColor = true;
			// 
			// label21
			// 
			this.label21.AutoSize = true;
			this.label21.Location = new System.Drawing.Point(10, 116);
			this.label21.Margin = new System.Windows.Forms.Padding(10, 0, 5, 0);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(84, 26);
			this.label21.TabIndex = 25;
			this.label21.Text = "Voraussichtliche\r\nBeitragsschuld:";
			// 
			// opt_fibuSplitSpcl
			// 
			this.opt_fibuSplitSpcl.AutoSize = true;
			this.opt_fibuSplitSpcl.Location = new System.Drawing.Point(145, 158);
			this.opt_fibuSplitSpcl.Margin = new System.Windows.Forms.Padding(3, 5, 3, 0);
			this.opt_fibuSplitSpcl.Name = "opt_fibuSplitSpcl";
			this.opt_fibuSplitSpcl.Size = new System.Drawing.Size(147, 17);
			this.opt_fibuSplitSpcl.TabIndex = 5;
			this.opt_fibuSplitSpcl.TabStop = true;
			this.opt_fibuSplitSpcl.Text = "Beitragsschuld behandeln";
			this.opt_fibuSplitSpcl.UseVisualStyleBackColor = true;
			this.opt_fibuSplitSpcl.CheckedChanged += new System.EventHandler(this.opt_fibuSplitSpcl_CheckedChanged);
			// 
			// opt_fibuSplitNever
			// 
			this.opt_fibuSplitNever.AutoSize = true;
			this.opt_fibuSplitNever.Location = new System.Drawing.Point(145, 114);
			this.opt_fibuSplitNever.Margin = new System.Windows.Forms.Padding(3, 15, 3, 0);
			this.opt_fibuSplitNever.Name = "opt_fibuSplitNever";
			this.opt_fibuSplitNever.Size = new System.Drawing.Size(103, 17);
			this.opt_fibuSplitNever.TabIndex = 3;
			this.opt_fibuSplitNever.TabStop = true;
			this.opt_fibuSplitNever.Text = "Nicht behandeln";
			this.opt_fibuSplitNever.UseVisualStyleBackColor = true;
			// 
			// cb_ExcelCompleteAction
			// 
			this.cb_ExcelCompleteAction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_ExcelCompleteAction.FormattingEnabled = true;
			this.cb_ExcelCompleteAction.Items.AddRange(new object[] {
            "Excel schließen",
            "Excel minimieren",
            "keine Aktion"});
			this.cb_ExcelCompleteAction.Location = new System.Drawing.Point(145, 190);
			this.cb_ExcelCompleteAction.Margin = new System.Windows.Forms.Padding(3, 15, 3, 10);
			this.cb_ExcelCompleteAction.Name = "cb_ExcelCompleteAction";
			this.cb_ExcelCompleteAction.Size = new System.Drawing.Size(108, 21);
			this.cb_ExcelCompleteAction.TabIndex = 7;
			// 
			// label14
			// 
			this.label14.AutoSize = true;
			this.label14.Location = new System.Drawing.Point(10, 193);
			this.label14.Margin = new System.Windows.Forms.Padding(10, 0, 3, 0);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(109, 13);
			this.label14.TabIndex = 21;
			this.label14.Text = "Nach Dateierstellung:";
			// 
			// cb_fibuSapVoucherVersion
			// 
			this.cb_fibuSapVoucherVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cb_fibuSapVoucherVersion.FormattingEnabled = true;
			this.cb_fibuSapVoucherVersion.Location = new System.Drawing.Point(145, 18);
			this.cb_fibuSapVoucherVersion.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.cb_fibuSapVoucherVersion.MaxDropDownItems = 3;
			this.cb_fibuSapVoucherVersion.Name = "cb_fibuSapVoucherVersion";
			this.cb_fibuSapVoucherVersion.Size = new System.Drawing.Size(108, 21);
			this.cb_fibuSapVoucherVersion.Sorted = true;
			this.cb_fibuSapVoucherVersion.TabIndex = 0;
			this.cb_fibuSapVoucherVersion.SelectedValueChanged += new System.EventHandler(this.cb_fibuSapVoucherVersion_SelectedValueChanged);
			this.cb_fibuSapVoucherVersion.Validating += new System.ComponentModel.CancelEventHandler(this.cb_fibuSapVoucherVersion_Validating);
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new System.Drawing.Point(10, 21);
			this.label8.Margin = new System.Windows.Forms.Padding(10, 0, 5, 0);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(70, 13);
			this.label8.TabIndex = 19;
			this.label8.Text = "SAP-Vorlage:";
			// 
			// t_fibu_SplitAccount
			// 
			this.t_fibu_SplitAccount.Location = new System.Drawing.Point(425, 157);
			this.t_fibu_SplitAccount.Margin = new System.Windows.Forms.Padding(5, 3, 10, 3);
			this.t_fibu_SplitAccount.MaxLength = 8;
			this.t_fibu_SplitAccount.Name = "t_fibu_SplitAccount";
			this.t_fibu_SplitAccount.Size = new System.Drawing.Size(50, 20);
			this.t_fibu_SplitAccount.TabIndex = 6;
			this.t_fibu_SplitAccount.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.t_fibu_SplitAccount_KeyPress);
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new System.Drawing.Point(305, 160);
			this.label11.Margin = new System.Windows.Forms.Padding(10, 0, 5, 0);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(110, 13);
			this.label11.TabIndex = 16;
			this.label11.Text = "Konto Beitragsschuld:";
			// 
			// t_fibuAccountSuffix
			// 
			this.t_fibuAccountSuffix.Location = new System.Drawing.Point(145, 79);
			this.t_fibuAccountSuffix.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.t_fibuAccountSuffix.MaxLength = 6;
			this.t_fibuAccountSuffix.Name = "t_fibuAccountSuffix";
			this.t_fibuAccountSuffix.Size = new System.Drawing.Size(108, 20);
			this.t_fibuAccountSuffix.TabIndex = 2;
			// 
			// t_fibuAccountPrefix
			// 
			this.t_fibuAccountPrefix.Location = new System.Drawing.Point(145, 49);
			this.t_fibuAccountPrefix.Margin = new System.Windows.Forms.Padding(5, 10, 0, 0);
			this.t_fibuAccountPrefix.MaxLength = 6;
			this.t_fibuAccountPrefix.Name = "t_fibuAccountPrefix";
			this.t_fibuAccountPrefix.Size = new System.Drawing.Size(108, 20);
			this.t_fibuAccountPrefix.TabIndex = 1;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new System.Drawing.Point(10, 82);
			this.label10.Margin = new System.Windows.Forms.Padding(10, 0, 5, 0);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(73, 13);
			this.label10.TabIndex = 12;
			this.label10.Text = "Konten-Suffix:";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new System.Drawing.Point(10, 52);
			this.label9.Margin = new System.Windows.Forms.Padding(10, 0, 5, 0);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(73, 13);
			this.label9.TabIndex = 11;
			this.label9.Text = "Konten-Prefix:";
			// 
			// ck_appAllowDbEdit
			// 
			this.ck_appAllowDbEdit.AutoSize = true;
			this.ck_appAllowDbEdit.Location = new System.Drawing.Point(35, 458);
			this.ck_appAllowDbEdit.Margin = new System.Windows.Forms.Padding(3, 3, 3, 22);
			this.ck_appAllowDbEdit.Name = "ck_appAllowDbEdit";
			this.ck_appAllowDbEdit.Size = new System.Drawing.Size(143, 17);
			this.ck_appAllowDbEdit.TabIndex = 2;
			this.ck_appAllowDbEdit.Text = "Expertenmodus erlauben";
			this.ck_appAllowDbEdit.UseVisualStyleBackColor = true;
			// 
			// tbpMaintenance
			// 
			this.tbpMaintenance.Controls.Add(this.btn_ShowProt);
			this.tbpMaintenance.Controls.Add(this.btn_DetachDb);
			this.tbpMaintenance.Controls.Add(this.label2);
			this.tbpMaintenance.Controls.Add(this.t_costSpaceReplace);
			this.tbpMaintenance.Controls.Add(this.btn_mntDbStateRestore);
			this.tbpMaintenance.Controls.Add(this.btn_mntDbStateSave);
			this.tbpMaintenance.Controls.Add(this.btn_mntc_EditXmlBlob);
			this.tbpMaintenance.Controls.Add(this.btn_mntc_OpenTable);
			this.tbpMaintenance.Controls.Add(this.lb_mntc_TableNames);
			this.tbpMaintenance.Controls.Add(this.cb_appLogLevel);
			this.tbpMaintenance.Controls.Add(this.label18);
			this.tbpMaintenance.Location = new System.Drawing.Point(4, 22);
			this.tbpMaintenance.Name = "tbpMaintenance";
			this.tbpMaintenance.Padding = new System.Windows.Forms.Padding(3);
			this.tbpMaintenance.Size = new System.Drawing.Size(529, 497);
			this.tbpMaintenance.TabIndex = 3;
			this.tbpMaintenance.Text = "Wartung";
			this.tbpMaintenance.UseVisualStyleBackColor = true;
			// 
			// btn_ShowProt
			// 
			this.btn_ShowProt.Location = new System.Drawing.Point(363, 132);
			this.btn_ShowProt.Margin = new System.Windows.Forms.Padding(3, 3, 3, 5);
			this.btn_ShowProt.Name = "btn_ShowProt";
			this.btn_ShowProt.Size = new System.Drawing.Size(144, 22);
			this.btn_ShowProt.TabIndex = 18;
			this.btn_ShowProt.Text = "Gesamtprotokoll";
			this.btn_ShowProt.UseVisualStyleBackColor = true;
			this.btn_ShowProt.Click += new System.EventHandler(this.btn_ShowProt_Click);
			// 
			// btn_DetachDb
			// 
			this.btn_DetachDb.Location = new System.Drawing.Point(363, 388);
			this.btn_DetachDb.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
			this.btn_DetachDb.Name = "btn_DetachDb";
			this.btn_DetachDb.Size = new System.Drawing.Size(144, 22);
			this.btn_DetachDb.TabIndex = 17;
			this.btn_DetachDb.Text = "Datenbank abkoppeln...";
			this.btn_DetachDb.UseVisualStyleBackColor = true;
			this.btn_DetachDb.Click += new System.EventHandler(this.btn_DetachDb_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(277, 22);
			this.label2.Margin = new System.Windows.Forms.Padding(15, 22, 5, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(141, 13);
			this.label2.TabIndex = 16;
			this.label2.Text = "Sonderzeichen Kostenstelle:";
			// 
			// t_costSpaceReplace
			// 
			this.t_costSpaceReplace.Location = new System.Drawing.Point(428, 19);
			this.t_costSpaceReplace.Margin = new System.Windows.Forms.Padding(5, 22, 3, 3);
			this.t_costSpaceReplace.Name = "t_costSpaceReplace";
			this.t_costSpaceReplace.Size = new System.Drawing.Size(32, 20);
			this.t_costSpaceReplace.TabIndex = 1;
			// 
			// btn_mntDbStateRestore
			// 
			this.btn_mntDbStateRestore.Location = new System.Drawing.Point(363, 298);
			this.btn_mntDbStateRestore.Margin = new System.Windows.Forms.Padding(5, 3, 3, 5);
			this.btn_mntDbStateRestore.Name = "btn_mntDbStateRestore";
			this.btn_mntDbStateRestore.Size = new System.Drawing.Size(144, 22);
			this.btn_mntDbStateRestore.TabIndex = 11;
			this.btn_mntDbStateRestore.Text = "Status laden";
			this.btn_mntDbStateRestore.UseVisualStyleBackColor = true;
			this.btn_mntDbStateRestore.Click += new System.EventHandler(this.btn_mntDbStateRestore_Click);
			// 
			// btn_mntDbStateSave
			// 
			this.btn_mntDbStateSave.Location = new System.Drawing.Point(363, 268);
			this.btn_mntDbStateSave.Margin = new System.Windows.Forms.Padding(5, 3, 3, 5);
			this.btn_mntDbStateSave.Name = "btn_mntDbStateSave";
			this.btn_mntDbStateSave.Size = new System.Drawing.Size(144, 22);
			this.btn_mntDbStateSave.TabIndex = 10;
			this.btn_mntDbStateSave.Text = "Status Speichern";
			this.btn_mntDbStateSave.UseVisualStyleBackColor = true;
			this.btn_mntDbStateSave.Click += new System.EventHandler(this.btn_mntDbStateSave_Click);
			// 
			// btn_mntc_EditXmlBlob
			// 
			this.btn_mntc_EditXmlBlob.Location = new System.Drawing.Point(363, 238);
			this.btn_mntc_EditXmlBlob.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
			this.btn_mntc_EditXmlBlob.Name = "btn_mntc_EditXmlBlob";
			this.btn_mntc_EditXmlBlob.Size = new System.Drawing.Size(144, 22);
			this.btn_mntc_EditXmlBlob.TabIndex = 9;
			this.btn_mntc_EditXmlBlob.Text = "Transformer...";
			this.btn_mntc_EditXmlBlob.UseVisualStyleBackColor = true;
			this.btn_mntc_EditXmlBlob.Click += new System.EventHandler(this.btn_mntc_EditXmlBlob_Click);
			// 
			// btn_mntc_OpenTable
			// 
			this.btn_mntc_OpenTable.Location = new System.Drawing.Point(25, 388);
			this.btn_mntc_OpenTable.Margin = new System.Windows.Forms.Padding(22, 5, 3, 10);
			this.btn_mntc_OpenTable.Name = "btn_mntc_OpenTable";
			this.btn_mntc_OpenTable.Size = new System.Drawing.Size(96, 22);
			this.btn_mntc_OpenTable.TabIndex = 6;
			this.btn_mntc_OpenTable.Text = "Tabelle öffnen";
			this.btn_mntc_OpenTable.UseVisualStyleBackColor = true;
			this.btn_mntc_OpenTable.Click += new System.EventHandler(this.btn_mntc_OpenTable_Click);
			// 
			// lb_mntc_TableNames
			// 
			this.lb_mntc_TableNames.FormattingEnabled = true;
			this.lb_mntc_TableNames.Location = new System.Drawing.Point(25, 132);
			this.lb_mntc_TableNames.Margin = new System.Windows.Forms.Padding(22, 15, 5, 0);
			this.lb_mntc_TableNames.Name = "lb_mntc_TableNames";
			this.lb_mntc_TableNames.Size = new System.Drawing.Size(330, 251);
			this.lb_mntc_TableNames.TabIndex = 5;
			this.lb_mntc_TableNames.DoubleClick += new System.EventHandler(this.lb_mntc_TableNames_DoubleClick);
			// 
			// cb_appLogLevel
			// 
			this.cb_appLogLevel.FormattingEnabled = true;
			this.cb_appLogLevel.Items.AddRange(new object[] {
            "DEBUG",
            "INFO",
            "WARNING",
            "ERROR",
            "FATAL",
            "PANIC"});
			this.cb_appLogLevel.Location = new System.Drawing.Point(138, 19);
			this.cb_appLogLevel.Margin = new System.Windows.Forms.Padding(5, 22, 3, 0);
			this.cb_appLogLevel.Name = "cb_appLogLevel";
			this.cb_appLogLevel.Size = new System.Drawing.Size(121, 21);
			this.cb_appLogLevel.TabIndex = 0;
			// 
			// label18
			// 
			this.label18.AutoSize = true;
			this.label18.Location = new System.Drawing.Point(22, 22);
			this.label18.Margin = new System.Windows.Forms.Padding(22, 22, 5, 0);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(106, 13);
			this.label18.TabIndex = 1;
			this.label18.Text = "Protokollierungsgrad:";
			// 
			// btn_Cancel
			// 
			this.btn_Cancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btn_Cancel.Location = new System.Drawing.Point(112, 555);
			this.btn_Cancel.Margin = new System.Windows.Forms.Padding(5, 5, 5, 0);
			this.btn_Cancel.Name = "btn_Cancel";
			this.btn_Cancel.Size = new System.Drawing.Size(80, 22);
			this.btn_Cancel.TabIndex = 2;
			this.btn_Cancel.Text = "Abbrechen";
			this.btn_Cancel.UseVisualStyleBackColor = true;
			this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
			// 
			// btn_Help
			// 
			this.btn_Help.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btn_Help.Location = new System.Drawing.Point(292, 555);
			this.btn_Help.Margin = new System.Windows.Forms.Padding(5, 5, 5, 0);
			this.btn_Help.Name = "btn_Help";
			this.btn_Help.Size = new System.Drawing.Size(80, 22);
			this.btn_Help.TabIndex = 4;
			this.btn_Help.Text = "Hilfe";
			this.btn_Help.UseVisualStyleBackColor = true;
			this.btn_Help.Click += new System.EventHandler(this.btn_Help_Click);
			// 
			// btn_OK
			// 
			this.btn_OK.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btn_OK.Location = new System.Drawing.Point(22, 555);
			this.btn_OK.Margin = new System.Windows.Forms.Padding(3, 5, 5, 0);
			this.btn_OK.Name = "btn_OK";
			this.btn_OK.Size = new System.Drawing.Size(80, 22);
			this.btn_OK.TabIndex = 1;
			this.btn_OK.Text = "OK";
			this.btn_OK.UseVisualStyleBackColor = true;
			this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
			// 
			// btn_Save
			// 
			this.btn_Save.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.btn_Save.Location = new System.Drawing.Point(202, 555);
			this.btn_Save.Margin = new System.Windows.Forms.Padding(5, 5, 5, 0);
			this.btn_Save.Name = "btn_Save";
			this.btn_Save.Size = new System.Drawing.Size(80, 22);
			this.btn_Save.TabIndex = 3;
			this.btn_Save.Text = "Übernehmen";
			this.btn_Save.UseVisualStyleBackColor = true;
			this.btn_Save.Click += new System.EventHandler(this.btn_Save_Click);
			// 
			// MainSettingsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(581, 587);
			this.Controls.Add(this.btn_Save);
			this.Controls.Add(this.btn_OK);
			this.Controls.Add(this.btn_Help);
			this.Controls.Add(this.btn_Cancel);
			this.Controls.Add(this.tcSettings);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.HelpButton = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainSettingsForm";
			this.Text = "Einstellungen";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainSettingsForm_KeyDown);
			this.tcSettings.ResumeLayout(false);
			this.tbpCommon.ResumeLayout(false);
			this.tbpCommon.PerformLayout();
			this.contextMenuStrip1.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.tbpFinancial.ResumeLayout(false);
			this.tbpFinancial.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.tbpMaintenance.ResumeLayout(false);
			this.tbpMaintenance.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

	}
}
