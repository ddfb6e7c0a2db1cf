/*
 * Drives the whole voucher workflow from one form. A source file is picked or dropped, advisor,
 * client and company keys are guessed from its name or chosen from the mapping table, and those
 * keys plus paths are copied into the shared _fibuEnv.Parameter before _cmdProc runs the import or
 * export. After a run, ShowCheckSums reads the counters and totals left in _fibuEnv and compares
 * output debit and credit. The import and export table checks take their keys from the first
 * stored row, not from the text boxes. Last-used values go to Common.settings on import, on export
 * and when the form closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.SapConv.Engine.Controller;
using Torderel.Privomex.Custom.SapConv.Engine.Finance;
namespace Torderel.Privomex.Custom.SapConv.Skin
{
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Secondary window that receives the log output; its trace listener is attached to _log in
        /// the constructor.
        /// </summary>
        private LivelogForm _liveLog;
        private CommandProcessor _cmdProc;
        /// <summary>
        /// Database helper shared with MainEnvironment; every grid window and every row-count check
        /// runs SQL on its connection.
        /// </summary>
        internal DbHelper _dbVert;
        internal ILog _log;
        /// <summary>
        /// Shared run state. Import, convert and export write their parameters into it and read
        /// counters and check sums back out of it after the run.
        /// </summary>
        private FibuEnvironment _fibuEnv;
        /// <summary>
        /// Helper for file-name key guessing, company mapping, and destination file and header note
        /// names. Built with the same database and log as the form.
        /// </summary>
        private FinHelper _finHelper;
        #region Public methods

        /// <summary>
        /// Gives other components the same environment this form fills, so they see the current
        /// parameters and counters.
        /// </summary>
        public FibuEnvironment FibuEnv
        {

            get { return _fibuEnv; }
        }
        public CommandProcessor CmdProc
        {
            get { return _cmdProc; }
        }


        /// <summary>
        /// Matches the progress callback signature and passes the message to the progress display.
        /// A hint that is not a string arrives there as null.
        /// </summary>
        private void showProgress(object sender,string msg,object hint) {
            EntertainerForm.Display(hint as string, msg);
        }

        public MainForm(MainEnvironment me, CommandProcessor cmdProc)
        {

            // One try covers the whole setup, so a failure at any step is logged and reported, and
            // the form still opens.
            try
            {
                _fibuEnv = new FibuEnvironment(me);
                _cmdProc = cmdProc;
                // Progress messages from the engine come back through showProgress to
                // EntertainerForm. Every long run therefore ends with EntertainerForm.Vanish.
                _fibuEnv.progressCallback = new ThreadAdapter.notifyChange(this.showProgress);
                CommandProcessor.populateFibuParamsFromSettings(_fibuEnv.Parameter);

                _dbVert = me.dbVert;
                _log = me.log;
                _cmdProc = cmdProc;
                // The controls exist only after this call. Every line below that touches controls
                // or gives the form as a parent must stay after it.
                InitializeComponent();
                EntertainerForm.SetParent(this);
                _liveLog = new LivelogForm();
                // Adds a timestamp to each line written to the live log window.
                _liveLog.GetTraceListener().TraceOutputOptions = TraceOptions.DateTime;

                _log.AddListener(_liveLog.GetTraceListener());

                // Runs after InitializeComponent, so it replaces the caption set by the designer.
                this.Text = Common.AppDtvConfig.ProgName;

                // The convert button only appears when database editing is allowed in the
                // settings. mn_OpenSettings_Click repeats this check after the settings dialog
                // closes.
                btn_fibuConvert.Visible = Common.settings.appAllowDbEdit;

                _finHelper = new FinHelper(_dbVert, _log);
                populateRecent();
            }
            catch (Exception e)
            {
                if (_log != null)
                    _log.Error(this, "MainForm", e);
                MessageBox.Show("Es ist ein unerwarteter Fehler aufgetreten." + Environment.NewLine,
                                "Programmstart", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }//---------------------------

        /// <summary>
        /// Puts the last-used paths and keys back into the text boxes. Setting the source path
        /// fires t_fibu_srcFile_TextChanged, which clears the check-sum fields. No keys are guessed
        /// here.
        /// </summary>
        private void populateRecent()
        {
            t_fibu_srcFile.Text = Common.settings.lruFibuImportSrcFileName;
            t_fibu_dstFile.Text = Common.settings.lruFibuExportDestFileName;
            t_fibu_company_id.Text = Common.settings.lruFibuCompanyId;
            t_fibu_bnr.Text = Common.settings.lruFibuBnr;
            t_fibu_mnr.Text = Common.settings.lruFibuMnr;
        }//---------------------------

        public DataGridForm openEditForm(string title, string sql, DataGridControl.GridSelectionConfirmed selHandler,
                                         EditMode mode)
        {
            return openEditForm(title, sql, selHandler, mode, null);
        }

        /// <summary>
        /// Opens a grid window over the given SQL on the shared connection. The LockLayout bit
        /// decides whether it blocks: with LockLayout | AddToOpenFormsList the masked value equals
        /// LockLayout, so ShowDialog is used. Without that bit the window opens with Show and the
        /// method returns at once.
        /// </summary>
        public DataGridForm openEditForm(string title, string sql, DataGridControl.GridSelectionConfirmed selHandler,
                                         EditMode mode, int[] widths)
        {
            try
            {
                DataGridForm f = new DataGridFormEx(new System.Data.SqlClient.SqlCommand(sql, _dbVert.Connection), mode);

                if(selHandler != null)
                {
                    // Only attached when a handler is given. Pick lists pass notify here, while
                    // log and table views pass null.
                    f.SelectionSignalled += selHandler;
                }

                f.Text = title;
                // Every grid window reports printing to dgf_GridPrintEvent, which writes an audit
                // entry.
                f.GridPrintEvent += new CuteBase.DataGridForm.GridPrinting(this.dgf_GridPrintEvent);

                if(widths != null)
                {
                    // Column widths, if given, must be set before the window is shown.
                    f.setupColWidths(widths);
                }

                if(EditMode.LockLayout == (mode & EditMode.LockLayout))
                {
                    f.ShowDialog();
                }
                else
                {
                    f.Show();
                }
                // For a modal window the form returned here has already been closed.
                return f;
            }
            catch (Exception e)
            {
                _log.Error(this, "openEditForm", e);
            }
            // Callers ignore this null. A failure shows up only in the log.
            return null;
        }//-----------------------------

        private void dgf_GridPrintEvent(DataGridForm sender, string hint)
        {
            Common.MainEnv.tracker.addAudit(sender.Text + " wird gedruckt");
        }
        #endregion Public methods
        #region Gui events

        /// <summary>
        /// Called when a row is confirmed in the company mapping grid. Cells 0, 1 and 2 must be
        /// advisor, client and company, which is the column order of both queries that use this
        /// handler.
        /// </summary>
        public void notify(object[] rowCellsArray, object sender, object hint)
        {
            try
            {
                // A null cell becomes an empty string, so Convert.ToInt32 throws and the catch
                // below reports the failure. No text box is changed in that case.
                int bnr = Convert.ToInt32(string.Concat(rowCellsArray[0]));
                int mnr = Convert.ToInt32(string.Concat(rowCellsArray[1]));

                string companySapName = string.Concat(rowCellsArray[2]);
                t_fibu_bnr.Text = String.Format("{0:G}", bnr);
                t_fibu_mnr.Text = String.Format("{0:G}", mnr);
                t_fibu_company_id.Text = companySapName;
                // Only the destination file is derived from the chosen keys. The header note keeps
                // its old value.
                fibuPresetDestFile(companySapName, bnr, mnr);

            }
            catch (Exception e)
            {
                _log.Error(this, "notify", e);
                MessageBox.Show("Es ist ein unerwarteter Fehler aufgetreten." + Environment.NewLine,
                                "Mandantenauswahl", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }//-----------------------------

        /// <summary>
        /// Log views always open modal, locked and registered, with no selection handler.
        /// </summary>
        private void ShowProtokoll(string caption, string sql, int[] widths)
        {
            EditMode mode = EditMode.LockLayout | EditMode.AddToOpenFormsList;

            openEditForm(caption, sql, null, mode, widths);
        }//------------------------

        private void btn_ShowGesProt_Click(object sender, EventArgs e)
        {
            // Severity 0 adds no severity filter, so ShowSomeProt lists every entry for facility
            // 1.
            ShowSomeProt("Gesamtprotokoll", 0 /* Alle */, 1); /* Alle Meldungen */
        }//--------------------------

        private void btn_fibuSourceOpenFile_Click(object sender, EventArgs e )
        {
            try
            {
                string initial = t_fibu_srcFile.Text;
                try
                {
                    // GetDirectoryName throws on a path with invalid characters. The dialog then
                    // simply opens without a start directory.
                    dlg_fibuOpenCsvFile.InitialDirectory = Path.GetDirectoryName(initial);
                }
                catch (Exception)
                {
                    //ignore
                }
                if (dlg_fibuOpenCsvFile.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                // dlg_fibuOpenCsvFile_FileOk has already copied the chosen name into
                // t_fibu_srcFile before ShowDialog returns, so the new path is read here.
                fibuGuessKeys(t_fibu_srcFile.Text);

            }
            catch (Exception ex)
            {
                _log.Error(this, "btn_fibuSourceOpenFile_Click", ex);
            }
        }//------------------------------

        private void btn_fibuSelectMdt_Click(object sender, EventArgs e)
        {
            try
            {
                // Read-only pick list: without AllowChangeValues no mapping can be edited here.
                // editObMapping opens the same table for editing.
                string sql = @"select bnr as Berater, mnr as Mandant, company_id as Firma 
				 from u_sdl_map_company";

                openEditForm("Ordnungsbegriff - Zuordnung", sql, new DataGridControl.GridSelectionConfirmed(this.notify), EditMode.ShowAlways | EditMode.LockLayout);
            }
            catch (Exception ex)
            {
                _log.Error(this, "btn_fibuEditObMapping_Click", ex);
            }
        }//-----------------------

        /// <summary>
        /// Keys are taken only from the file name, not the file content. If the helper returns
        /// null, the three key boxes are emptied instead of keeping stale values.
        /// </summary>
        private void fibuGuessKeys(string srcFileFull)
        {
            string srcFile = Path.GetFileName(srcFileFull);
            int bnr, mnr;
            string sapCompName = _finHelper.FibuGuessKeysFromFileName(srcFile, out bnr, out mnr);
            if (sapCompName != null)
            {
                t_fibu_bnr.Text = String.Format("{0:d}", bnr);
                t_fibu_mnr.Text = String.Format("{0:d}", mnr);
                t_fibu_company_id.Text = sapCompName;
                fibuPresetExportNames(sapCompName, bnr, mnr);
            }
            else
            {
                t_fibu_bnr.Text = "";
                t_fibu_mnr.Text = "";
                t_fibu_company_id.Text = "";
            }
            // Runs after either branch, so destination and header note are recomputed for every
            // chosen file. After the null branch it receives a null company id.
            fibuPresetExportNames(sapCompName, bnr, mnr);

        }

        private void dlg_fibuOpenCsvFile_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                t_fibu_srcFile.Text = dlg_fibuOpenCsvFile.FileName;
            }
            catch (Exception ex)
            {
                _log.Error(this, "dlg_OpenFile_FileOk", ex);
            }
        }//---------------------------

        /// <summary>
        /// Import sequence: clear totals, validate path, validate keys, copy everything into
        /// _fibuEnv.Parameter, remember the inputs, run the import, then show the totals and derive
        /// the destination.
        /// </summary>
        private void btn_fibuImport_Click(object sender, EventArgs e)
        {
            try
            {
                // Cleared first, so when a validation below fails, no totals from an earlier run
                // stay visible.
                ShowCheckSums(null);
                int bnr, mnr;
                string srcFileName, companyId;
                if (!fibuGuiAssertSrcFile(out srcFileName))
                {
                    return;
                }
                if (!fibuGuiAssertBnrMnr(out bnr, out mnr, out companyId))
                {
                    return;
                }
                // finStartImport reads its inputs from these parameters only, so they must be set
                // before the call.
                CommandProcessor.populateFibuParamsFromSettings(_fibuEnv.Parameter);
                _fibuEnv.Parameter.Berater = bnr;
                _fibuEnv.Parameter.Mandant = mnr;
                _fibuEnv.Parameter.ImportFileName = srcFileName;
                _fibuEnv.Parameter.SapCompanyId = companyId;

                // Saved before the import runs, so these values are remembered even when the
                // import fails.
                Common.settings.lruFibuImportSrcFileName = t_fibu_srcFile.Text;
                Common.settings.lruFibuCompanyId = t_fibu_company_id.Text;
                Common.settings.lruFibuBnr = t_fibu_bnr.Text;
                Common.settings.lruFibuMnr = t_fibu_mnr.Text;
                _finHelper.LearnCompanyMapping(bnr, mnr, companyId);

                Result rs = _cmdProc.finStartImport( _fibuEnv);
                // Closes the progress display opened through showProgress. The catch does the same,
                // so the display never stays open after an exception.
                EntertainerForm.Vanish();
                MessageBox.Show(rs.ok ? "Der Import der Buchungsbeleg-Daten war erfolgreich." : rs.msg, "Buchungsbeleg-Import",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                ShowCheckSums(_fibuEnv);
                // The derived destination uses the keys just imported.
                fibuPresetDestFile(companyId, bnr, mnr);
            }
            catch (Exception ex)
            {
                EntertainerForm.Vanish();
                _log.Error(this, "btn_fibuImport_Click", ex);
                MessageBox.Show("Fehler beim Einlesen:" + Environment.NewLine,
                    "Buchungsbeleg-Import", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

        }//---------------------------

        /// <summary>
        /// With null, all six fields are cleared. Otherwise the input side shows the count and
        /// totals read from the file, and the output side shows the generated records. Counts
        /// always come from _fibuEnv and sums from fe; callers pass _fibuEnv, so both agree.
        /// </summary>
        private void ShowCheckSums(FibuEnvironment fe)
        {
            if (fe == null)
            {
                t_fibu_anzIn.Text = "";
                t_fibu_SumHabeIn.Text = "";
                t_fibu_SumSollIn.Text = "";
                t_fibu_anzOut.Text = "";
                t_fibu_SumHabeOut.Text = "";
                t_fibu_SumSollOut.Text = "";

                return;
            }
            try
            {
                decimal soll = fe.ckSumsSoll;
                decimal haben = fe.ckSumsHabn;
                decimal stSoll = fe.ckSamtDebt;
                decimal stHaben = fe.ckSamtCred;
                t_fibu_anzIn.Text = String.Format("{0}", _fibuEnv.CountLinesSrcGelesen);
                // The format gives two fixed decimals, so 1234.5 shows as 1234.50, with the
                // current culture's decimal separator.
                t_fibu_SumHabeIn.Text = String.Format("{0:0.00}", haben);
                t_fibu_SumSollIn.Text = String.Format("{0:0.00}", soll);
                t_fibu_anzOut.Text = String.Format("{0}", _fibuEnv.CountRecordsCreated);
                t_fibu_SumHabeOut.Text = String.Format("{0:0.00}", stHaben);
                t_fibu_SumSollOut.Text = String.Format("{0:0.00}", stSoll);

                // Only the output side is checked. For example, output debit 100.00 against credit
                // 99.50 raises the imbalance warning, while unequal input totals do not.
                if (stSoll != stHaben)
                {
                    MessageBox.Show("Achtung: Buchungen sind unausgeglichen !", "Buchungsbeleg-Import",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                _log.Error(this, "CheckSums", ex);
                MessageBox.Show("Es ist ein unerwarteter Fehler aufgetreten." + Environment.NewLine,
                                "Buchungsbeleg-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }//--------------------

        /// <summary>
        /// Opens the raw import table. The caption uses the keys stored in the table, which may
        /// differ from the keys in the text boxes.
        /// </summary>
        private void btn_fibuShowImport_Click(object sender, EventArgs e)
        {
            try
            {
                int bnr;
                int mnr;
                string companyId;
                if (!fibuAssertImportData(out bnr, out mnr, out companyId))
                {
                    return;
                }
                ShowCheckSums(_fibuEnv);
                string bnrText = String.Format("{0:d}", bnr);
                string mnrText = String.Format("{0:d}", mnr);

                string sql = "select * from u_sdl_fibu_import ";
                // Cells are editable only when database editing is allowed. The window is always
                // modal and registered.
                EditMode em = Common.settings.appAllowDbEdit ? EditMode.AllowChangeValues : EditMode.None;
                em |= EditMode.AddToOpenFormsList | EditMode.LockLayout;
                openEditForm("Buchungsbeleg Importtabelle (Berater " + bnrText + ", Mandant " + mnrText + ")", sql,
                    null, em);
            }
            catch (Exception ex)
            {
                _log.Error(this, "openEditForm", ex);
            }

        }//--------------------------

        private void t_fibu_srcFile_DragEnter(object sender, DragEventArgs e)
        {
            // Copy is allowed for any dragged data. getFirstDrop sorts out non-file drops later.
            e.Effect = DragDropEffects.Copy;
        }

        private void t_fibu_srcFile_DragDrop(object sender, DragEventArgs e)
        {
            t_fibu_srcFile.Text = getFirstDrop(e);
            fibuGuessKeys(t_fibu_srcFile.Text);
        }

        /// <summary>
        /// Uses only the first of several dropped files. When the drop holds no file list, an empty
        /// string is returned.
        /// </summary>
        private string getFirstDrop(DragEventArgs e)
        {
            object drop = e.Data.GetData(DataFormats.FileDrop);
            if (drop != null && drop is string[])
            {
                String[] dropList = (String[])drop;
                if (dropList.Length > 0)
                {
                    return dropList[0];
                }
            }
            return "";
        }


        /// <summary>
        /// Rebuilds the export records from the current import table, which may have been edited in
        /// the grid. The keys come from the table's first row, not from the text boxes.
        /// </summary>
        private void btn_fibuConvert_Click(object sender, EventArgs e)
        {
            try
            {
                int bnr, mnr;
                string companyId;
                if (!fibuAssertImportData(out bnr, out mnr, out companyId))
                {
                    return;
                }
                
                CommandProcessor.populateFibuParamsFromSettings(_fibuEnv.Parameter);
                _fibuEnv.Parameter.Berater = bnr;
                _fibuEnv.Parameter.Mandant = mnr;
                _fibuEnv.Parameter.SapCompanyId = companyId;
                FibuDtvReader loader = new FibuDtvReader(_fibuEnv, true);
                Result rs = loader.ReloadConvert();
                ShowCheckSums(_fibuEnv);
                if (rs.ok)
                {
                    // A failed conversion shows the engine's message with an error icon. In both
                    // cases the totals above are refreshed first.
                    MessageBox.Show(String.Format("Umwandlung erfolgreich: {0:d} Datensätze wurden umgewandelt.", _fibuEnv.CountRecordsConverted), "Buchungsbeleg-Import",
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else {
                    MessageBox.Show(rs.msg, "Buchungsbeleg-Import",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception ex)
            {
                _log.Error(this, "btn_fibuConvert_Click", ex);
                MessageBox.Show("Fehler beim Umwandeln." + Environment.NewLine,
                    "Buchungsbeleg-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }//-------------------------

        /// <summary>
        /// Checks that a work table has rows and reads advisor, client and company from its first
        /// row. With no rows, the outputs are 0, 0 and an empty string, a message is shown and
        /// false is returned.
        /// </summary>
        private bool fibuAssertData(string tblName, out int bnr, out int mnr, out string companyId)
        {

            string sql = "select count(*) from " + tblName;

            // The count is cast straight to int, so the scalar must come back as int.
            int rowCount = (int)_fibuEnv.dbVert.GetStmtScalar(sql);
            if (rowCount > 0)
            {
                sql = "select top 1 bnr, mnr, company_id from " + tblName;
                string[] row = _dbVert.GetResultRow(sql);
                // TryParse leaves 0 for a non-numeric cell, so a bad stored key becomes 0 and the
                // check still returns true.
                int.TryParse(row[0], out bnr);
                int.TryParse(row[1], out mnr);
                companyId = row[2];
                return true;
            }
            else
            {
                bnr = 0;
                mnr = 0;
                companyId = "";
                MessageBox.Show("Es liegen keine Daten vor. Starten Sie ggf. zuerst einen Import.", "Buchungsbeleg-Umwandlung",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }


        }//-------------------------


        private bool fibuAssertImportData(out int bnr, out int mnr, out string companyId)
        {
            return fibuAssertData("u_sdl_fibu_import", out bnr, out mnr, out companyId);
        }//-------------------------

        private bool fibuAssertExportData(out int bnr, out int mnr, out string companyId)
        {
            return fibuAssertData("u_sdl_fibu_export", out bnr, out mnr, out companyId);
        }//-------------------------

        private void btn_fibuDestDirSelect_Click(object sender, EventArgs e)
        {
            try
            {
                // An invalid current path only costs the dialog its start folder.
                try
                {
                    string initial = t_fibu_dstFile.Text;
                    string parent = Path.GetDirectoryName(initial);
                    dlg_destFolder.SelectedPath = parent;
                }
                catch (Exception)
                {
                    //ignore
                }
                if (dlg_destFolder.ShowDialog() == DialogResult.OK)
                {
                    string srcFile = t_fibu_srcFile.Text;
                    string dstFile = "voucher.xls";
                    int bnr;
                    int mnr;
                    string companyId;
                    // The destination name is built from the keys, so they are validated before
                    // the chosen folder is accepted.
                    if (!fibuGuiAssertBnrMnr(out bnr, out mnr, out companyId))
                    {
                        return;
                    }
                    dstFile = _finHelper.FormatDestFileFull(companyId, srcFile, bnr, mnr);
                    // The folder and the helper's name are joined with a backslash. The full
                    // source path is passed to the helper here, while fibuPresetDestFile passes
                    // the name without folder and extension.
                    t_fibu_dstFile.Text = dlg_destFolder.SelectedPath + "\\" + dstFile;
                }

            }
            catch (Exception ex)
            {
                _log.Error(this, "btn_fibuDestDirSelect_Click", ex);
            }
        } //-----------------


        /// <summary>
        /// Any change to the source path, typed, dropped or restored, clears the totals, so figures
        /// from an earlier file are never shown next to a new path.
        /// </summary>
        private void t_fibu_srcFile_TextChanged(object sender, EventArgs e)
        {
            t_fibu_anzIn.Text = "";
            t_fibu_SumHabeIn.Text = "";
            t_fibu_SumSollIn.Text = "";
            t_fibu_anzOut.Text = "";
            t_fibu_SumHabeOut.Text = "";
            t_fibu_SumSollOut.Text = "";
        }//---------------------


        /// <summary>
        /// An empty path and a missing file are both rejected with a warning. The path is checked
        /// only for existence, not for type or readability.
        /// </summary>
        private bool fibuGuiAssertSrcFile(out string srcFileName)
        {
            srcFileName = t_fibu_srcFile.Text;
            if (srcFileName.Length > 0)
            {
                if (!File.Exists(srcFileName))
                {
                    MessageBox.Show("Die Herkunftsdatei '" + srcFileName + "' existiert nicht.",
                        "Buchungsbeleg-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            else
            {
                MessageBox.Show("Bitte Herkunftsdatei angeben.",
                    "Buchungsbeleg-Import", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }//-------------------------

        private bool fibuGuiAssertBnrMnr(out int bnr, out int mnr, out string companyId)
        {
            string bnrText, mnrText;
            companyId = t_fibu_company_id.Text;

            bnr = 0;
            mnr = 0;
            bnrText = t_fibu_bnr.Text;
            mnrText = t_fibu_mnr.Text;
            // The advisor needs at least four characters, and the box itself allows at most seven.
            // "123" is rejected, "1234" is accepted as 1234.
            if (bnrText.Length < 4 || !int.TryParse(bnrText, out bnr))
            {
                MessageBox.Show("Geben Sie eine gültige Berater-Nr. ein. Sie muss min. vier- bis max. siebenstellig numerisch sein.",
                "Ordnungsbegriffe eingeben", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // The client only needs to be non-empty and parse as an int. The box limits it to five
            // characters.
            if (mnrText.Length == 0 || !int.TryParse(mnrText, out mnr))
            {
                MessageBox.Show("Geben Sie eine gültige Mandanten-Nr ein. Sie muss max. fünfstellig numerisch sein.",
                "Ordnungsbegriffe eingeben", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (String.IsNullOrEmpty(companyId))
            {
                MessageBox.Show("Geben Sie einen Mandanten-Namen ein.",
                "Ordnungsbegriffe eingeben", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }//---------------------------------

        /// <summary>
        /// Shows the converted table. The table is checked before the try, so an exception from the
        /// check reaches the caller.
        /// </summary>
        private void btn_ShowExport_Click(object sender, EventArgs e)
        {
            int bnr = 0, mnr = 0;
            string companyId = "";

            if (!fibuAssertExportData(out bnr, out mnr, out companyId))
            {
                return;
            }
            try
            {

                // The debit/credit flag is mapped to numbers, 'S' to 1 and 'H' to 2. Any other
                // flag matches no branch, so SollHabenKz is NULL for it.
                string sql = @"select 
	case 
	when credit_debit='H' then 2
	when credit_debit='S' then 1 
	end SollHabenKz
	,account Konto
	,short_text Kurztext
	,amount Betrag
	,currency Waehrung
	,cost_centre Kostenstelle
	,auto_lfd_nr LdfNr
from 
	u_sdl_fibu_export ";
                EditMode em = EditMode.None;
                em = Common.settings.appAllowDbEdit ? EditMode.AllowChangeValues : EditMode.None;
                em |= EditMode.AddToOpenFormsList | EditMode.LockLayout;
                openEditForm("Buchungsbeleg Exporttabelle (Firma '" + companyId + "')", sql, null, em);
            }
            catch (Exception ex)
            {
                _log.Error(this, "openEditForm", ex);
            }
        }

        /// <summary>
        /// Export sequence: converted data must exist, the destination must pass assertDestFile,
        /// the template must fit the installed spreadsheet version, and only then are the
        /// parameters set and the export run.
        /// </summary>
        private void btn_fibuExport_Click(object sender, EventArgs e)
        {
            try
            {
                int bnr = 0, mnr = 0;
                string companyId = "";
                if (!fibuAssertExportData(out bnr, out mnr, out companyId))
                {
                    return;
                }

                string dstFile;
                if (!fibuGuiAssertDestFile( out dstFile))
                {
                    return;
                }

                // Saved before the version check and the export, so the path is kept even when the
                // export is refused.
                Common.settings.lruFibuExportDestFileName = dstFile;

                CommandProcessor.populateFibuParamsFromSettings(_fibuEnv.Parameter);
                string templateId = _fibuEnv.Parameter.ExcelVoucherTemplateFileName;
                FibuTemplateInfo template;
                // A missing or unknown template is left to finStartExport, which names it.
                // Major version is compared first, then minor. Installed 14.0 against a template
                // needing 15.0 is refused. Installed 15.0 against 15.1 is refused by the minor
                // part. 16.0 against 15.1 passes.
                if (GlobalProperties.FibuTemplates.TryGetValue(templateId ?? "", out template) && (Common.ExcelVersionMajor < template.ab_excel_vers_major ||
                (Common.ExcelVersionMajor == template.ab_excel_vers_major && Common.ExcelVersionMinor < template.ab_excel_vers_minor)))
                {
                    MessageBox.Show("Die SAP-Vorlage '" + template.id + "' benötigt Microsoft Excel in der Version " + template.ab_excel, "Buchungsbeleg-Export",
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                string headerNote = t_fibuHeaderNote.Text;
                
                // The keys and the company id come from the export table's first row, not from
                // the text boxes, so the file matches the converted data.
                _fibuEnv.Parameter.Berater = bnr;
                _fibuEnv.Parameter.Mandant = mnr;
                _fibuEnv.Parameter.SapCompanyId = companyId;
                _fibuEnv.Parameter.HeaderNote = headerNote;
                _fibuEnv.Parameter.ExportFileNameBase = dstFile;
                string srcFile = Path.GetFileNameWithoutExtension(t_fibu_srcFile.Text);
                
                Result rs = _cmdProc.finStartExport(_fibuEnv);
                EntertainerForm.Vanish();
                
                string msg = "Die Buchungsbeleg-Daten wurden erfolgreich exportiert";
                MessageBoxIcon mbIcon = MessageBoxIcon.Information;
                if (!rs.ok)
                {
                    msg = rs.msg;
                    mbIcon = MessageBoxIcon.Error;
                }
                
                MessageBox.Show(msg, "Buchungsbeleg-Export",
                        MessageBoxButtons.OK, mbIcon);
            }
            catch (Exception ex)
            {
                EntertainerForm.Vanish();
                _log.Error(this, "btn_fibuExport_Click", ex);
                MessageBox.Show("Es ist ein unerwarteter Fehler aufgetreten." + Environment.NewLine,
                                "Buchungsbeleg-Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }//--------------------- 

        /// <summary>
        /// Checks in a fixed order: empty path, missing parent folder, path naming a folder,
        /// existing file. Because an existing file is rejected, an export never overwrites a file.
        /// </summary>
        private bool assertDestFile(string dstFileFull)
        {
            if (dstFileFull.Length == 0)
            {
                MessageBox.Show("Zielpfad und -datei angeben.", "Buchungsbeleg-Export",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            string destDir = Path.GetDirectoryName(dstFileFull);
            if (!Directory.Exists(destDir))
            {
                MessageBox.Show("Das Zielverzeichnis '" + destDir + "' existiert nicht.", "Buchungsbeleg-Export",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (Directory.Exists(dstFileFull))
            {
                MessageBox.Show("'" + dstFileFull + "' ist ein Verzeichnis. Geben Sie auch den Dateinamen an.",
                    "Buchungsbeleg-Export", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (File.Exists(dstFileFull))
            {
                MessageBox.Show("Die Zieldatei '" + dstFileFull + "' existiert bereits.", "Buchungsbeleg-Export",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }//-------------------------

        private bool fibuGuiAssertDestFile(out string dstFileFull)
        {
            dstFileFull = t_fibu_dstFile.Text;
            return assertDestFile(dstFileFull);
        }

        /// <summary>
        /// Sets both export-side fields from the keys: the destination file and a header note built
        /// from the company, the source name without extension and the numbers.
        /// </summary>
        private void fibuPresetExportNames(string companyId, int bnr, int mnr)
        {
            fibuPresetDestFile(companyId, bnr, mnr);
            String srcFileNoExt = Path.GetFileNameWithoutExtension(t_fibu_srcFile.Text);

            t_fibuHeaderNote.Text = _finHelper.FormatHeaderNote(companyId, srcFileNoExt, bnr, mnr);
        }

        /// <summary>
        /// Only the file name is replaced; the folder is kept. For example "D:\out\old.xls" keeps
        /// the parent "D:\out", and the helper's name is combined with it.
        /// </summary>
        private void fibuPresetDestFile(string companyId, int bnr, int mnr)
        {

            try
            {
                string dest = t_fibu_dstFile.Text;
                // An empty box falls back to the last-used export path, and failing that to a
                // fixed default, so a folder can always be derived.
                if (dest.Length == 0)
                {
                    dest = Common.settings.lruFibuExportDestFileName;
                }
                if (string.IsNullOrEmpty(dest)) {
                    dest = @"C:\temp\voucher.xls";
                }
                string parent;
                // An existing folder typed into the box is kept as the folder itself instead of
                // being cut back to its parent.
                if (Directory.Exists(dest))
                {
                    parent = dest;
                }
                else
                {
                    parent = Path.GetDirectoryName(dest);
                }
                // GetDirectoryName returns null for a root path. An empty parent then lets
                // Path.Combine return the bare file name.
                if (parent == null)
                {
                    parent = "";
                }
                string srceNoExt = Path.GetFileNameWithoutExtension(t_fibu_srcFile.Text);
                string fileNoExt  = _finHelper.FormatDestFileFull( companyId, srceNoExt, bnr, mnr);
                t_fibu_dstFile.Text = Path.Combine(parent, fileNoExt);
            }
            catch (Exception e)
            {
                MessageBox.Show("Fehler bei der Vorbelegung des Ziel-Dateinamens: \r\n" + e.Message,
                    "Buchungsbeleg-Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Editable version of the mapping pick list with extra columns and new rows allowed. The
        /// first three columns keep the order notify expects, so confirming a row still fills the
        /// key boxes.
        /// </summary>
        internal void editObMapping() {
            try {

                string sql = @"select bnr as Berater, mnr as Mandant, company_id as Firma 
    				,company_site_id as [Betriebsstätte]
  				    ,payroll_group_id as [Abr.Kreis]
  				    ,payroll_group_name as [Abr.Kreis lang]

				 from u_sdl_map_company";

                openEditForm("Ordnungsbegriff - Zuordnung", sql, new DataGridControl.GridSelectionConfirmed(this.notify), EditMode.AllowAddRows | EditMode.LockLayout | EditMode.AllowChangeValues);
            }
            catch (Exception ex) {
                _log.Error(this, "editObMapping", ex);
            }

        }//------------------


        private void dragEnter(object sender, DragEventArgs e)
        {
            e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// Generic drop handler for the destination box. The exact type name is compared, so only a
        /// plain TextBox takes the dropped path; a subclass does not.
        /// </summary>
        private void dragDrop(object sender, DragEventArgs e)
        {
            if (!"TextBox".Equals(sender.GetType().Name))
            {
                return;
            }
            ((TextBox)sender).Text = getFirstDrop(e);
        }
        #endregion

        #region Formular events

        /// <summary>
        /// Runs on every close, including mn_AppQuit_Click, so both paths end up in
        /// Common.settings.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Common.settings.lruFibuExportDestFileName = t_fibu_dstFile.Text;
            Common.settings.lruFibuImportSrcFileName = t_fibu_srcFile.Text;
        }


        private void MainForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Help.ShowHelp(this, "Content\\Onlinehelp.chm");
        }

        #endregion

        #region Menu events

        private void mn_Info_Click(object sender, EventArgs e)
        {
            InfoDialog d = new InfoDialog();
            d.ShowDialog();
        }//-------------

        private void mn_Help_Click(object sender, EventArgs e)
        {
            Help.ShowHelp(this, "Content\\Onlinehelp.chm");
        }

        private void mn_AppQuit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ShowWarnProt()
        {
            ShowSomeProt("Warnungsprotokoll" /*Caption*/, (int)Severity.WARNING, 1);
        }//------------------------

        private void btn_ShowWarnProt(object sender, EventArgs e)
        {
            ShowWarnProt();
        }//-------------------

        private void btn_ShowErrProt(object sender, EventArgs e)
        {
            ShowErrorProt();
        }
        private void ShowErrorProt()
        {
            ShowSomeProt("Fehlerprotokoll", (int)Severity.ERROR, 1); /* Fehlermeldungen */
        }

        /// <summary>
        /// Builds a query on the log table from two optional filters. For example, grad 20 and
        /// facility 1 add "and ziel = 1 and grad &gt;= 20". A value of 0 or less leaves its filter
        /// out. The "(1=1)" lets each optional part start with "and".
        /// </summary>
        public void ShowSomeProt(string caption, int grad, int facility = 1)
        {

            try
            {
                // The -1 branch is tested before "<= 10", so audit rows are not labelled INFO.
                // Severities 11 to 19 and 21 to 29 match no branch and show an empty level.
                string sql = @"SELECT 
     zeit as Zeit
	,bereich as Bereich
	,CASE 
		WHEN grad = -1 THEN 'AUDIT' 
		WHEN grad<=10 THEN 'INFO' 
		WHEN grad=20 THEN 'WARNUNG' 
		WHEN grad>=30 THEN 'FEHLER' 
	 END as Stufe 
	,hinweise as Meldung
	,bnr as BNR
	,mnr as MNR
	,pnr as PNR 
	,value as Wert 
	,err_xml_node as XmlElement
	,err_xml_path as XmlPfad 
	,err_record_id as SatzNr
	,err_source_table as Tabelle 
	,err_source_column as Feld 
	,ziel as Ziel
	,auto_lfd_nr as LfdNr
FROM 
	u_sdl_protokoll 
WHERE 
	(1=1) " +
                (facility > 0 ? " and ziel = " + facility : "") +
                (grad > 0 /* Alle Prio */ ? " and grad >= " + grad : "") +
                " order by auto_lfd_nr ";
                // One width for each of the fifteen selected columns, in the same order. A column
                // added to the query needs a width added here.
                int[] widths = { 100, 100, 90, 450, 60, 60, 60, 90, 90, 300, 90, 90, 90, 30, 60 };
                ShowProtokoll(caption, sql, widths);
            }
            catch (Exception ex)
            {
                _log.Error(this, "ShowErrorProt", ex);
            }

        }//-----------------

        #endregion

        #region Inline executables

        private void btn_FibuOpenFolder_Click(object sender, EventArgs e)
        {
            openFolder(t_fibu_dstFile.Text);
        }//------------------------

        /// <summary>
        /// Takes a file path and opens its folder in Explorer. An empty path, a path without a
        /// folder part and a folder that does not exist each get a message instead.
        /// </summary>
        private void openFolder(string filename)
        {
            try
            {
                if (string.IsNullOrEmpty(filename))
                {
                    MessageBox.Show("Kein Verzeichnis angegeben", "Ausgabeziel-Navigation",
                       MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                string destDir = Path.GetDirectoryName(filename);
                if (string.IsNullOrEmpty(destDir))
                {
                    MessageBox.Show("Kein Verzeichnis angegeben", "Ausgabeziel-Navigation",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (!Directory.Exists(destDir))
                {
                    MessageBox.Show("Verzeichnis ist nicht vorhanden", "Ausgabeziel-Navigation",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // Only the folder is passed to explorer.exe; the file is not selected.
                Process.Start("explorer.exe", destDir);
            }
            catch (Exception)
            {
                MessageBox.Show("Es ist ein unerwarteter Fehler aufgetreten." + Environment.NewLine,
                                "Ausgabeziel-Navigation", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }


        }

        private void mn_OpenSettings_Click(object sender, EventArgs e)
        {
            MainSettingsForm s = new MainSettingsForm();
            s.ShowDialog();
            // The settings dialog is modal, so this line runs after it closes and shows the new
            // edit permission right away.
            btn_fibuConvert.Visible = Common.settings.appAllowDbEdit;
        }//-----------------


        private void MainForm_Load(object sender, EventArgs e)
        {

        }

        private void impressumToolStripMenuItem_Click(object sender, EventArgs e)
        {
            String tarUrl = @"http://www.vendor.example/impressum";
            // Hands the fixed address to Process.Start, which opens it with the shell's default
            // handler.
            System.Diagnostics.Process.Start(tarUrl);
        }
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTips;
        private System.Windows.Forms.OpenFileDialog dlg_fibuOpenCsvFile;
        private System.Windows.Forms.FolderBrowserDialog dlg_destFolder;
        private System.Windows.Forms.ToolStripMenuItem anwendungToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mn_AppQuit;
        private System.Windows.Forms.ToolStripMenuItem hilfeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mn_Help;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem mn_Info;
        private System.Windows.Forms.ToolStripMenuItem protokolleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gesamtToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem warnungenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem fehlerToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem extrasToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mn_OpenSettings;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.TextBox t_fibu_anzOut;
        private System.Windows.Forms.TextBox t_fibu_anzIn;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Button btn_fibuConvert;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Button btn_fibuShowImport;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Button btn_ShowExport;
        private System.Windows.Forms.TextBox t_fibu_SumSollOut;
        private System.Windows.Forms.TextBox t_fibu_SumHabeIn;
        private System.Windows.Forms.TextBox t_fibu_SumHabeOut;
        private System.Windows.Forms.TextBox t_fibu_SumSollIn;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Button btn_fibuSelectMdt;
        private System.Windows.Forms.Button btn_fibuImport;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox t_fibu_srcFile;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox t_fibu_bnr;
        private System.Windows.Forms.TextBox t_fibu_company_id;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox t_fibu_mnr;
        private System.Windows.Forms.Button btn_fibuSourceOpenFile;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btn_FibuOpenFolder;
        private System.Windows.Forms.TextBox t_fibuHeaderNote;
        private System.Windows.Forms.Button btn_fibuExport;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox t_fibu_dstFile;
        private System.Windows.Forms.Button btn_fibuDestDirSelect;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.MenuStrip mn_Main;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem8;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem logdateiToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem11;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem12;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem13;
        private System.Windows.Forms.ToolStripMenuItem impressumToolStripMenuItem;

        /// <summary>
        /// Disposes the designer container, which owns the tooltip component, and then the base
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places the controls and connects their events. The key box lengths set here
        /// (seven for advisor, five for client, fifty for company) back up fibuGuiAssertBnrMnr. The
        /// source box has its own drop handlers that also guess keys, while the destination box
        /// uses the generic dragDrop. Only the items added to mn_Main appear in the menu bar.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.toolTips = new System.Windows.Forms.ToolTip(this.components);
            this.btn_fibuConvert = new System.Windows.Forms.Button();
            this.btn_fibuShowImport = new System.Windows.Forms.Button();
            this.btn_ShowExport = new System.Windows.Forms.Button();
            this.btn_fibuSelectMdt = new System.Windows.Forms.Button();
            this.btn_fibuImport = new System.Windows.Forms.Button();
            this.t_fibu_srcFile = new System.Windows.Forms.TextBox();
            this.t_fibu_bnr = new System.Windows.Forms.TextBox();
            this.t_fibu_company_id = new System.Windows.Forms.TextBox();
            this.t_fibu_mnr = new System.Windows.Forms.TextBox();
            this.btn_fibuSourceOpenFile = new System.Windows.Forms.Button();
            this.btn_FibuOpenFolder = new System.Windows.Forms.Button();
            this.t_fibuHeaderNote = new System.Windows.Forms.TextBox();
            this.btn_fibuExport = new System.Windows.Forms.Button();
            this.t_fibu_dstFile = new System.Windows.Forms.TextBox();
            this.btn_fibuDestDirSelect = new System.Windows.Forms.Button();
            this.dlg_fibuOpenCsvFile = new System.Windows.Forms.OpenFileDialog();
            this.dlg_destFolder = new System.Windows.Forms.FolderBrowserDialog();
            this.anwendungToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mn_AppQuit = new System.Windows.Forms.ToolStripMenuItem();
            this.protokolleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.extrasToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.hilfeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mn_Help = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.mn_Info = new System.Windows.Forms.ToolStripMenuItem();
            this.gesamtToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.warnungenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fehlerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mn_OpenSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.label28 = new System.Windows.Forms.Label();
            this.t_fibu_anzOut = new System.Windows.Forms.TextBox();
            this.t_fibu_anzIn = new System.Windows.Forms.TextBox();
            this.label27 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.t_fibu_SumSollOut = new System.Windows.Forms.TextBox();
            this.t_fibu_SumHabeIn = new System.Windows.Forms.TextBox();
            this.t_fibu_SumHabeOut = new System.Windows.Forms.TextBox();
            this.t_fibu_SumSollIn = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label16 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.mn_Main = new System.Windows.Forms.MenuStrip();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.logdateiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem9 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem10 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem11 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem12 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem13 = new System.Windows.Forms.ToolStripMenuItem();
            this.impressumToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox7.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.mn_Main.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolTips
            // 
            this.toolTips.UseAnimation = false;
            this.toolTips.UseFading = false;
            // 
            // btn_fibuConvert
            // 
            this.btn_fibuConvert.Location = new System.Drawing.Point(10, 108);
            this.btn_fibuConvert.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_fibuConvert.Name = "btn_fibuConvert";
            this.btn_fibuConvert.Size = new System.Drawing.Size(138, 22);
            this.btn_fibuConvert.TabIndex = 2;
            this.btn_fibuConvert.Text = "Daten übernehmen";
            this.toolTips.SetToolTip(this.btn_fibuConvert, "bearbeitete Daten übernehmen");
            this.btn_fibuConvert.UseVisualStyleBackColor = true;
            this.btn_fibuConvert.Click += new System.EventHandler(this.btn_fibuConvert_Click);
            // 
            // btn_fibuShowImport
            // 
            this.btn_fibuShowImport.Location = new System.Drawing.Point(434, 38);
            this.btn_fibuShowImport.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_fibuShowImport.Name = "btn_fibuShowImport";
            this.btn_fibuShowImport.Size = new System.Drawing.Size(96, 22);
            this.btn_fibuShowImport.TabIndex = 0;
            this.btn_fibuShowImport.Text = "Zeige";
            this.toolTips.SetToolTip(this.btn_fibuShowImport, "Anzeige der eingelesenen Daten");
            this.btn_fibuShowImport.UseVisualStyleBackColor = true;
            this.btn_fibuShowImport.Click += new System.EventHandler(this.btn_fibuShowImport_Click);
            // 
            // btn_ShowExport
            // 
            this.btn_ShowExport.Location = new System.Drawing.Point(434, 72);
            this.btn_ShowExport.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_ShowExport.Name = "btn_ShowExport";
            this.btn_ShowExport.Size = new System.Drawing.Size(96, 22);
            this.btn_ShowExport.TabIndex = 1;
            this.btn_ShowExport.Text = "Zeige";
            this.toolTips.SetToolTip(this.btn_ShowExport, "Anzeige der konvertierten Daten");
            this.btn_ShowExport.UseVisualStyleBackColor = true;
            this.btn_ShowExport.Click += new System.EventHandler(this.btn_ShowExport_Click);
            // 
            // btn_fibuSelectMdt
            // 
            this.btn_fibuSelectMdt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_fibuSelectMdt.Location = new System.Drawing.Point(508, 90);
            this.btn_fibuSelectMdt.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_fibuSelectMdt.Name = "btn_fibuSelectMdt";
            this.btn_fibuSelectMdt.Size = new System.Drawing.Size(22, 22);
            this.btn_fibuSelectMdt.TabIndex = 5;
            this.btn_fibuSelectMdt.Text = "...";
            this.toolTips.SetToolTip(this.btn_fibuSelectMdt, "Dialog zur manuellen Auswahl von Berater/Mandant/Firma öffnen");
            this.btn_fibuSelectMdt.UseVisualStyleBackColor = true;
            this.btn_fibuSelectMdt.Click += new System.EventHandler(this.btn_fibuSelectMdt_Click);
            // 
            // btn_fibuImport
            // 
            this.btn_fibuImport.Location = new System.Drawing.Point(10, 126);
            this.btn_fibuImport.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_fibuImport.Name = "btn_fibuImport";
            this.btn_fibuImport.Size = new System.Drawing.Size(138, 22);
            this.btn_fibuImport.TabIndex = 6;
            this.btn_fibuImport.Text = "Daten übernehmen";
            this.toolTips.SetToolTip(this.btn_fibuImport, "Daten der angegebenen Importdatei einlesen ");
            this.btn_fibuImport.UseVisualStyleBackColor = true;
            this.btn_fibuImport.Click += new System.EventHandler(this.btn_fibuImport_Click);
            // 
            // t_fibu_srcFile
            // 
            this.t_fibu_srcFile.AllowDrop = true;
            this.t_fibu_srcFile.Location = new System.Drawing.Point(10, 38);
            this.t_fibu_srcFile.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.t_fibu_srcFile.MaxLength = 259;
            this.t_fibu_srcFile.Name = "t_fibu_srcFile";
            this.t_fibu_srcFile.Size = new System.Drawing.Size(488, 20);
            this.t_fibu_srcFile.TabIndex = 0;
            this.toolTips.SetToolTip(this.t_fibu_srcFile, "Pfad und Name der Importdatei");
            this.t_fibu_srcFile.TextChanged += new System.EventHandler(this.t_fibu_srcFile_TextChanged);
            this.t_fibu_srcFile.DragDrop += new System.Windows.Forms.DragEventHandler(this.t_fibu_srcFile_DragDrop);
            this.t_fibu_srcFile.DragEnter += new System.Windows.Forms.DragEventHandler(this.t_fibu_srcFile_DragEnter);
            // 
            // t_fibu_bnr
            // 
            this.t_fibu_bnr.Location = new System.Drawing.Point(10, 90);
            this.t_fibu_bnr.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.t_fibu_bnr.MaxLength = 7;
            this.t_fibu_bnr.Name = "t_fibu_bnr";
            this.t_fibu_bnr.Size = new System.Drawing.Size(64, 20);
            this.t_fibu_bnr.TabIndex = 2;
            this.toolTips.SetToolTip(this.t_fibu_bnr, "Beraternummer");
            // 
            // t_fibu_company_id
            // 
            this.t_fibu_company_id.Location = new System.Drawing.Point(158, 90);
            this.t_fibu_company_id.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.t_fibu_company_id.MaxLength = 50;
            this.t_fibu_company_id.Name = "t_fibu_company_id";
            this.t_fibu_company_id.Size = new System.Drawing.Size(340, 20);
            this.t_fibu_company_id.TabIndex = 4;
            this.toolTips.SetToolTip(this.t_fibu_company_id, "Firmenname");
            // 
            // t_fibu_mnr
            // 
            this.t_fibu_mnr.Location = new System.Drawing.Point(84, 90);
            this.t_fibu_mnr.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.t_fibu_mnr.MaxLength = 5;
            this.t_fibu_mnr.Name = "t_fibu_mnr";
            this.t_fibu_mnr.Size = new System.Drawing.Size(64, 20);
            this.t_fibu_mnr.TabIndex = 3;
            this.toolTips.SetToolTip(this.t_fibu_mnr, "Mandantennummer");
            // 
            // btn_fibuSourceOpenFile
            // 
            this.btn_fibuSourceOpenFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_fibuSourceOpenFile.Location = new System.Drawing.Point(508, 37);
            this.btn_fibuSourceOpenFile.Margin = new System.Windows.Forms.Padding(5, 4, 5, 0);
            this.btn_fibuSourceOpenFile.Name = "btn_fibuSourceOpenFile";
            this.btn_fibuSourceOpenFile.Size = new System.Drawing.Size(22, 22);
            this.btn_fibuSourceOpenFile.TabIndex = 1;
            this.btn_fibuSourceOpenFile.Text = "...";
            this.toolTips.SetToolTip(this.btn_fibuSourceOpenFile, "Dialog zur Dateiauswahl öffnen");
            this.btn_fibuSourceOpenFile.UseVisualStyleBackColor = true;
            this.btn_fibuSourceOpenFile.Click += new System.EventHandler(this.btn_fibuSourceOpenFile_Click);
            // 
            // btn_FibuOpenFolder
            // 
            this.btn_FibuOpenFolder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_FibuOpenFolder.Location = new System.Drawing.Point(508, 90);
            this.btn_FibuOpenFolder.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_FibuOpenFolder.Name = "btn_FibuOpenFolder";
            this.btn_FibuOpenFolder.Size = new System.Drawing.Size(22, 22);
            this.btn_FibuOpenFolder.TabIndex = 15;
            this.btn_FibuOpenFolder.TabStop = false;
            this.btn_FibuOpenFolder.Text = ">";
            this.toolTips.SetToolTip(this.btn_FibuOpenFolder, "angegebenes Verzeichnis öffnen");
            this.btn_FibuOpenFolder.UseVisualStyleBackColor = true;
            this.btn_FibuOpenFolder.Click += new System.EventHandler(this.btn_FibuOpenFolder_Click);
            // 
            // t_fibuHeaderNote
            // 
            this.t_fibuHeaderNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.t_fibuHeaderNote.Location = new System.Drawing.Point(10, 38);
            this.t_fibuHeaderNote.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.t_fibuHeaderNote.MaxLength = 50;
            this.t_fibuHeaderNote.Name = "t_fibuHeaderNote";
            this.t_fibuHeaderNote.Size = new System.Drawing.Size(456, 20);
            this.t_fibuHeaderNote.TabIndex = 0;
            this.toolTips.SetToolTip(this.t_fibuHeaderNote, "hier Kurztext erfassen, falls erforderlich");
            // 
            // btn_fibuExport
            // 
            this.btn_fibuExport.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_fibuExport.Location = new System.Drawing.Point(10, 126);
            this.btn_fibuExport.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_fibuExport.Name = "btn_fibuExport";
            this.btn_fibuExport.Size = new System.Drawing.Size(138, 22);
            this.btn_fibuExport.TabIndex = 3;
            this.btn_fibuExport.Text = "Daten exportieren";
            this.toolTips.SetToolTip(this.btn_fibuExport, "Daten Speichern");
            this.btn_fibuExport.UseVisualStyleBackColor = true;
            this.btn_fibuExport.Click += new System.EventHandler(this.btn_fibuExport_Click);
            // 
            // t_fibu_dstFile
            // 
            this.t_fibu_dstFile.AllowDrop = true;
            this.t_fibu_dstFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.t_fibu_dstFile.Location = new System.Drawing.Point(10, 90);
            this.t_fibu_dstFile.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.t_fibu_dstFile.MaxLength = 259;
            this.t_fibu_dstFile.Name = "t_fibu_dstFile";
            this.t_fibu_dstFile.Size = new System.Drawing.Size(456, 20);
            this.t_fibu_dstFile.TabIndex = 1;
            this.toolTips.SetToolTip(this.t_fibu_dstFile, "Verzeichnis und Name der zu speichernden Datei");
            this.t_fibu_dstFile.DragDrop += new System.Windows.Forms.DragEventHandler(this.dragDrop);
            this.t_fibu_dstFile.DragEnter += new System.Windows.Forms.DragEventHandler(this.dragEnter);
            // 
            // btn_fibuDestDirSelect
            // 
            this.btn_fibuDestDirSelect.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_fibuDestDirSelect.Location = new System.Drawing.Point(476, 90);
            this.btn_fibuDestDirSelect.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btn_fibuDestDirSelect.Name = "btn_fibuDestDirSelect";
            this.btn_fibuDestDirSelect.Size = new System.Drawing.Size(22, 22);
            this.btn_fibuDestDirSelect.TabIndex = 2;
            this.btn_fibuDestDirSelect.Text = "...";
            this.toolTips.SetToolTip(this.btn_fibuDestDirSelect, "Dialog zur Verzeichnisauswahl öffnen");
            this.btn_fibuDestDirSelect.UseVisualStyleBackColor = true;
            this.btn_fibuDestDirSelect.Click += new System.EventHandler(this.btn_fibuDestDirSelect_Click);
            // 
            // dlg_fibuOpenCsvFile
            // 
            this.dlg_fibuOpenCsvFile.FileName = "import.csv";
            this.dlg_fibuOpenCsvFile.Filter = "Textdateien(*.txt;*.csv)|*.txt;*.csv|Alle Dateien(*.*)|*.*";
            this.dlg_fibuOpenCsvFile.FileOk += new System.ComponentModel.CancelEventHandler(this.dlg_fibuOpenCsvFile_FileOk);
            // 
            // anwendungToolStripMenuItem
            // 
            this.anwendungToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mn_AppQuit});
            this.anwendungToolStripMenuItem.Name = "anwendungToolStripMenuItem";
            this.anwendungToolStripMenuItem.Size = new System.Drawing.Size(76, 22);
            this.anwendungToolStripMenuItem.Text = "&Anwendung";
            // 
            // mn_AppQuit
            // 
            this.mn_AppQuit.Name = "mn_AppQuit";
            this.mn_AppQuit.ShortcutKeyDisplayString = "";
            this.mn_AppQuit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4)));
            this.mn_AppQuit.Size = new System.Drawing.Size(156, 22);
            this.mn_AppQuit.Text = "&Beenden";
            this.mn_AppQuit.Click += new System.EventHandler(this.mn_AppQuit_Click);
            // 
            // protokolleToolStripMenuItem
            // 
            this.protokolleToolStripMenuItem.Name = "protokolleToolStripMenuItem";
            this.protokolleToolStripMenuItem.Size = new System.Drawing.Size(89, 22);
            this.protokolleToolStripMenuItem.Text = "A&uswertungen";
            // 
            // extrasToolStripMenuItem
            // 
            this.extrasToolStripMenuItem.Name = "extrasToolStripMenuItem";
            this.extrasToolStripMenuItem.Size = new System.Drawing.Size(50, 22);
            this.extrasToolStripMenuItem.Text = "&Extras";
            // 
            // hilfeToolStripMenuItem
            // 
            this.hilfeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mn_Help,
            this.toolStripMenuItem1,
            this.mn_Info});
            this.hilfeToolStripMenuItem.Name = "hilfeToolStripMenuItem";
            this.hilfeToolStripMenuItem.Size = new System.Drawing.Size(24, 22);
            this.hilfeToolStripMenuItem.Text = "&?";
            // 
            // mn_Help
            // 
            this.mn_Help.Name = "mn_Help";
            this.mn_Help.Size = new System.Drawing.Size(131, 22);
            this.mn_Help.Text = "&Hilfethemen";
            this.mn_Help.Click += new System.EventHandler(this.mn_Help_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(128, 6);
            // 
            // mn_Info
            // 
            this.mn_Info.Name = "mn_Info";
            this.mn_Info.Size = new System.Drawing.Size(131, 22);
            this.mn_Info.Text = "&Info";
            this.mn_Info.Click += new System.EventHandler(this.mn_Info_Click);
            // 
            // gesamtToolStripMenuItem
            // 
            this.gesamtToolStripMenuItem.Name = "gesamtToolStripMenuItem";
            this.gesamtToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.gesamtToolStripMenuItem.Text = "&Gesamt";
            this.gesamtToolStripMenuItem.Visible = false;
            this.gesamtToolStripMenuItem.Click += new System.EventHandler(this.btn_ShowGesProt_Click);
            // 
            // warnungenToolStripMenuItem
            // 
            this.warnungenToolStripMenuItem.Name = "warnungenToolStripMenuItem";
            this.warnungenToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.warnungenToolStripMenuItem.Text = "&Warnungen";
            this.warnungenToolStripMenuItem.Click += new System.EventHandler(this.btn_ShowWarnProt);
            // 
            // fehlerToolStripMenuItem
            // 
            this.fehlerToolStripMenuItem.Name = "fehlerToolStripMenuItem";
            this.fehlerToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.fehlerToolStripMenuItem.Text = "&Fehler";
            this.fehlerToolStripMenuItem.Click += new System.EventHandler(this.btn_ShowErrProt);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(149, 6);
            this.toolStripMenuItem3.Visible = false;
            // 
            // mn_OpenSettings
            // 
            this.mn_OpenSettings.Name = "mn_OpenSettings";
            this.mn_OpenSettings.Size = new System.Drawing.Size(163, 22);
            this.mn_OpenSettings.Text = "Ei&nstellungen ...";
            this.mn_OpenSettings.Click += new System.EventHandler(this.mn_OpenSettings_Click);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.label28);
            this.groupBox7.Controls.Add(this.t_fibu_anzOut);
            this.groupBox7.Controls.Add(this.t_fibu_anzIn);
            this.groupBox7.Controls.Add(this.label27);
            this.groupBox7.Controls.Add(this.btn_fibuConvert);
            this.groupBox7.Controls.Add(this.label26);
            this.groupBox7.Controls.Add(this.label24);
            this.groupBox7.Controls.Add(this.btn_fibuShowImport);
            this.groupBox7.Controls.Add(this.label23);
            this.groupBox7.Controls.Add(this.btn_ShowExport);
            this.groupBox7.Controls.Add(this.t_fibu_SumSollOut);
            this.groupBox7.Controls.Add(this.t_fibu_SumHabeIn);
            this.groupBox7.Controls.Add(this.t_fibu_SumHabeOut);
            this.groupBox7.Controls.Add(this.t_fibu_SumSollIn);
            this.groupBox7.Location = new System.Drawing.Point(20, 226);
            this.groupBox7.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.groupBox7.Size = new System.Drawing.Size(540, 140);
            this.groupBox7.TabIndex = 4;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Werte prüfen";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(84, 20);
            this.label28.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(39, 13);
            this.label28.TabIndex = 54;
            this.label28.Text = "Anzahl";
            // 
            // t_fibu_anzOut
            // 
            this.t_fibu_anzOut.BackColor = System.Drawing.SystemColors.Control;
            this.t_fibu_anzOut.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.t_fibu_anzOut.Location = new System.Drawing.Point(84, 74);
            this.t_fibu_anzOut.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.t_fibu_anzOut.Name = "t_fibu_anzOut";
            this.t_fibu_anzOut.ReadOnly = true;
            this.t_fibu_anzOut.Size = new System.Drawing.Size(64, 20);
            this.t_fibu_anzOut.TabIndex = 53;
            this.t_fibu_anzOut.TabStop = false;
            this.t_fibu_anzOut.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // t_fibu_anzIn
            // 
            this.t_fibu_anzIn.BackColor = System.Drawing.SystemColors.Control;
            this.t_fibu_anzIn.Font = new System.Drawing.Font("Courier New", 8.25F);
            this.t_fibu_anzIn.Location = new System.Drawing.Point(84, 38);
            this.t_fibu_anzIn.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.t_fibu_anzIn.Name = "t_fibu_anzIn";
            this.t_fibu_anzIn.ReadOnly = true;
            this.t_fibu_anzIn.Size = new System.Drawing.Size(64, 20);
            this.t_fibu_anzIn.TabIndex = 52;
            this.t_fibu_anzIn.TabStop = false;
            this.t_fibu_anzIn.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(296, 20);
            this.label27.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(77, 13);
            this.label27.TabIndex = 51;
            this.label27.Text = "Summe Haben";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(158, 20);
            this.label26.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(62, 13);
            this.label26.TabIndex = 50;
            this.label26.Text = "Summe Soll";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label24.Location = new System.Drawing.Point(10, 77);
            this.label24.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(52, 13);
            this.label24.TabIndex = 49;
            this.label24.Text = "Ausgang:";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.label23.Location = new System.Drawing.Point(10, 42);
            this.label23.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(49, 13);
            this.label23.TabIndex = 48;
            this.label23.Text = "Eingang:";
            // 
            // t_fibu_SumSollOut
            // 
            this.t_fibu_SumSollOut.BackColor = System.Drawing.SystemColors.Control;
            this.t_fibu_SumSollOut.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.t_fibu_SumSollOut.Location = new System.Drawing.Point(158, 74);
            this.t_fibu_SumSollOut.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.t_fibu_SumSollOut.Name = "t_fibu_SumSollOut";
            this.t_fibu_SumSollOut.ReadOnly = true;
            this.t_fibu_SumSollOut.Size = new System.Drawing.Size(128, 20);
            this.t_fibu_SumSollOut.TabIndex = 47;
            this.t_fibu_SumSollOut.TabStop = false;
            this.t_fibu_SumSollOut.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // t_fibu_SumHabeIn
            // 
            this.t_fibu_SumHabeIn.BackColor = System.Drawing.SystemColors.Control;
            this.t_fibu_SumHabeIn.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.t_fibu_SumHabeIn.Location = new System.Drawing.Point(296, 38);
            this.t_fibu_SumHabeIn.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.t_fibu_SumHabeIn.Name = "t_fibu_SumHabeIn";
            this.t_fibu_SumHabeIn.ReadOnly = true;
            this.t_fibu_SumHabeIn.Size = new System.Drawing.Size(128, 20);
            this.t_fibu_SumHabeIn.TabIndex = 46;
            this.t_fibu_SumHabeIn.TabStop = false;
            this.t_fibu_SumHabeIn.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // t_fibu_SumHabeOut
            // 
            this.t_fibu_SumHabeOut.BackColor = System.Drawing.SystemColors.Control;
            this.t_fibu_SumHabeOut.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.t_fibu_SumHabeOut.Location = new System.Drawing.Point(296, 74);
            this.t_fibu_SumHabeOut.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.t_fibu_SumHabeOut.Name = "t_fibu_SumHabeOut";
            this.t_fibu_SumHabeOut.ReadOnly = true;
            this.t_fibu_SumHabeOut.Size = new System.Drawing.Size(128, 20);
            this.t_fibu_SumHabeOut.TabIndex = 45;
            this.t_fibu_SumHabeOut.TabStop = false;
            this.t_fibu_SumHabeOut.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // t_fibu_SumSollIn
            // 
            this.t_fibu_SumSollIn.BackColor = System.Drawing.SystemColors.Control;
            this.t_fibu_SumSollIn.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.t_fibu_SumSollIn.Location = new System.Drawing.Point(158, 38);
            this.t_fibu_SumSollIn.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.t_fibu_SumSollIn.Name = "t_fibu_SumSollIn";
            this.t_fibu_SumSollIn.ReadOnly = true;
            this.t_fibu_SumSollIn.Size = new System.Drawing.Size(128, 20);
            this.t_fibu_SumSollIn.TabIndex = 44;
            this.t_fibu_SumSollIn.TabStop = false;
            this.t_fibu_SumSollIn.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label16);
            this.groupBox2.Controls.Add(this.btn_fibuSelectMdt);
            this.groupBox2.Controls.Add(this.btn_fibuImport);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.t_fibu_srcFile);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.t_fibu_bnr);
            this.groupBox2.Controls.Add(this.t_fibu_company_id);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.t_fibu_mnr);
            this.groupBox2.Controls.Add(this.btn_fibuSourceOpenFile);
            this.groupBox2.Location = new System.Drawing.Point(20, 47);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.groupBox2.Size = new System.Drawing.Size(540, 157);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Buchungsbeleg laden";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(158, 72);
            this.label16.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(90, 13);
            this.label16.TabIndex = 28;
            this.label16.Text = "Mandantenname:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(10, 20);
            this.label8.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(60, 13);
            this.label8.TabIndex = 26;
            this.label8.Text = "Importpfad:";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 72);
            this.label7.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(44, 13);
            this.label7.TabIndex = 24;
            this.label7.Text = "Berater:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(84, 72);
            this.label6.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(52, 13);
            this.label6.TabIndex = 23;
            this.label6.Text = "Mandant:";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btn_FibuOpenFolder);
            this.groupBox1.Controls.Add(this.t_fibuHeaderNote);
            this.groupBox1.Controls.Add(this.btn_fibuExport);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.t_fibu_dstFile);
            this.groupBox1.Controls.Add(this.btn_fibuDestDirSelect);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox1.Location = new System.Drawing.Point(20, 388);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.groupBox1.Size = new System.Drawing.Size(540, 157);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Ziel speichern";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(10, 72);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 25;
            this.label1.Text = "Zieldatei:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(10, 20);
            this.label4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(49, 13);
            this.label4.TabIndex = 15;
            this.label4.Text = "Kopftext:";
            // 
            // mn_Main
            // 
            this.mn_Main.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.toolStripMenuItem5,
            this.toolStripMenuItem9,
            this.toolStripMenuItem11});
            this.mn_Main.Location = new System.Drawing.Point(0, 0);
            this.mn_Main.Name = "mn_Main";
            this.mn_Main.Padding = new System.Windows.Forms.Padding(6, 1, 0, 1);
            this.mn_Main.Size = new System.Drawing.Size(580, 24);
            this.mn_Main.TabIndex = 6;
            this.mn_Main.Text = "menuStrip1";
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem4});
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(76, 22);
            this.toolStripMenuItem2.Text = "&Anwendung";
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.ShortcutKeyDisplayString = "";
            this.toolStripMenuItem4.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F4)));
            this.toolStripMenuItem4.Size = new System.Drawing.Size(156, 22);
            this.toolStripMenuItem4.Text = "&Beenden";
            this.toolStripMenuItem4.Click += new System.EventHandler(this.mn_AppQuit_Click);
            // 
            // toolStripMenuItem5
            // 
            this.toolStripMenuItem5.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem6,
            this.toolStripMenuItem7,
            this.toolStripMenuItem8,
            this.toolStripSeparator1,
            this.logdateiToolStripMenuItem});
            this.toolStripMenuItem5.Name = "toolStripMenuItem5";
            this.toolStripMenuItem5.Size = new System.Drawing.Size(89, 22);
            this.toolStripMenuItem5.Text = "A&uswertungen";
            // 
            // toolStripMenuItem6
            // 
            this.toolStripMenuItem6.Name = "toolStripMenuItem6";
            this.toolStripMenuItem6.Size = new System.Drawing.Size(130, 22);
            this.toolStripMenuItem6.Text = "&Gesamt";
            this.toolStripMenuItem6.Visible = false;
            // 
            // toolStripMenuItem7
            // 
            this.toolStripMenuItem7.Name = "toolStripMenuItem7";
            this.toolStripMenuItem7.Size = new System.Drawing.Size(130, 22);
            this.toolStripMenuItem7.Text = "&Warnungen";
            this.toolStripMenuItem7.Click += new System.EventHandler(this.btn_ShowWarnProt);
            // 
            // toolStripMenuItem8
            // 
            this.toolStripMenuItem8.Name = "toolStripMenuItem8";
            this.toolStripMenuItem8.Size = new System.Drawing.Size(130, 22);
            this.toolStripMenuItem8.Text = "&Fehler";
            this.toolStripMenuItem8.Click += new System.EventHandler(this.btn_ShowErrProt);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(127, 6);
            this.toolStripSeparator1.Visible = false;
            // 
            // logdateiToolStripMenuItem
            // 
            this.logdateiToolStripMenuItem.Name = "logdateiToolStripMenuItem";
            this.logdateiToolStripMenuItem.Size = new System.Drawing.Size(130, 22);
            this.logdateiToolStripMenuItem.Text = "&Logdatei";
            this.logdateiToolStripMenuItem.Visible = false;
            // 
            // toolStripMenuItem9
            // 
            this.toolStripMenuItem9.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem10});
            this.toolStripMenuItem9.Name = "toolStripMenuItem9";
            this.toolStripMenuItem9.Size = new System.Drawing.Size(50, 22);
            this.toolStripMenuItem9.Text = "&Extras";
            // 
            // toolStripMenuItem10
            // 
            this.toolStripMenuItem10.Name = "toolStripMenuItem10";
            this.toolStripMenuItem10.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem10.Text = "Ei&nstellungen ...";
            this.toolStripMenuItem10.Click += new System.EventHandler(this.mn_OpenSettings_Click);
            // 
            // toolStripMenuItem11
            // 
            this.toolStripMenuItem11.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem12,
            this.toolStripSeparator2,
            this.toolStripMenuItem13,
            this.impressumToolStripMenuItem});
            this.toolStripMenuItem11.Name = "toolStripMenuItem11";
            this.toolStripMenuItem11.Size = new System.Drawing.Size(24, 22);
            this.toolStripMenuItem11.Text = "&?";
            // 
            // toolStripMenuItem12
            // 
            this.toolStripMenuItem12.Name = "toolStripMenuItem12";
            this.toolStripMenuItem12.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem12.Text = "&Hilfethemen";
            this.toolStripMenuItem12.Click += new System.EventHandler(this.mn_Help_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(149, 6);
            // 
            // toolStripMenuItem13
            // 
            this.toolStripMenuItem13.Name = "toolStripMenuItem13";
            this.toolStripMenuItem13.Size = new System.Drawing.Size(152, 22);
            this.toolStripMenuItem13.Text = "&Info";
            this.toolStripMenuItem13.Click += new System.EventHandler(this.mn_Info_Click);
            // 
            // impressumToolStripMenuItem
            // 
            this.impressumToolStripMenuItem.Name = "impressumToolStripMenuItem";
            this.impressumToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.impressumToolStripMenuItem.Text = "Impressum";
            this.impressumToolStripMenuItem.Click += new System.EventHandler(this.impressumToolStripMenuItem_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(580, 566);
            this.Controls.Add(this.mn_Main);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.Text = "TORDEREL Lohn für SAP Business One";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MainForm_HelpRequested);
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.mn_Main.ResumeLayout(false);
            this.mn_Main.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
