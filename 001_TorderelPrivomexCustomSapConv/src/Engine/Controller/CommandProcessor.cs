/*
 * Runs the finance conversion command. finConvert builds a FibuEnvironment from the main
 * environment, fills its parameters from settings and arguments, then runs import and export in
 * that order, stopping after a failed import. Import and export each open their own session from
 * the SessionId sequence and pass it to the tracker and the database procedure, so the two halves
 * of one conversion get different session ids. Every public step catches its exceptions and
 * returns a failing Result with the message appended.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.SapConv.Engine.Finance;

namespace Torderel.Privomex.Custom.SapConv.Engine.Controller {

    /// <summary>
    /// Kommando-Zentrale mit Funktionen zum den <em>sdlkonv</em>-Befehlen.
    /// </summary>
    public class CommandProcessor {
        private MainEnvironment _mainEnv;

        public MainEnvironment MainEnv {
            get { return _mainEnv; }
        }

        private ILog _log;

        private string _cmdStr;
        private string _inputFileName;
        private string _outputFileName;
        private string _bnrStr;
        private string _mnrStr;
        private string _companySiteId;

        private int mBnr;
        public int BeraterNr {
            get { return mBnr; }
        }

        private int mMnr;
        public int MandantNr {
            get { return mMnr; }
        }

        public CommandProcessor(MainEnvironment mainEnv) {
            this._mainEnv = mainEnv;
            this._log = _mainEnv.log;
        }

        /// <summary>Statement für Sequenznummer ausführen.</summary>
        /// <param name="dbVert">Verbindung für Transaktionsdaten</param>
        /// <param name="seqName">Sequenzname</param>
        /// <returns>die neue Nummer</returns>
        public static int GetSequenceNext(DbHelper dbVert, string seqName) {
            // Calls the stored procedure p_sequence_get with the sequence name as input and reads
            // NextValue from the output parameter once the call has run; the int cast needs the
            // procedure to set that value.
            SqlParameter si = new SqlParameter("Sequence", SqlDbType.VarChar, 64);
            si.Direction = ParameterDirection.Input;
            si.Value = seqName;

            SqlParameter so = new SqlParameter("NextValue", SqlDbType.Int);
            so.Direction = ParameterDirection.Output;

            SqlCommand cmd = new SqlCommand("p_sequence_get", dbVert.Connection);
            cmd.Parameters.Add(si);
            cmd.Parameters.Add(so);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.ExecuteNonQuery();


            return (int)so.Value;
        }

        public void StartSession(ISessionParameter param) {
            // The new id goes first to the parameter object, which also stamps its run time, and
            // then to p_set_curr_session_id on the same connection.
            int nextSessionId = GetSequenceNext(_mainEnv.dbVert, "SessionId");

            param.setSession("" + nextSessionId);

            _mainEnv.dbVert.ExecuteStmt("exec torderel.p_set_curr_session_id " + nextSessionId);
        }

        public static void populateMainParamsFromSettings(MainParameter mp) {
            mp.AllowDbEdit = Common.settings.appAllowDbEdit;
            mp.AppLogLevel = Common.settings.appLogMinLevel;
            mp.AutoDetach = Common.settings.appAutoDetachDb;
        }

        /// <summary>
        /// Copies every finance setting into the parameter object. ExcelVoucherTemplateFileName
        /// receives the template key, which finStartExport and FibuSapWriter later check against
        /// FibuTemplates.
        /// </summary>
        public static void populateFibuParamsFromSettings(FibuParameter fp) {
            fp.HeadNotePattern = Common.settings.fibuHeadNotePattern;

            string templateName = Common.settings.fibuSapVoucherEmptySource;
            fp.ExcelVoucherTemplateFileName = templateName;

            fp.VoucherDestFileNameTemplate = Common.settings.fibuSapVoucherDestFileNameTemplate;
            fp.ExcelCompleteAction = Common.settings.fibuExcelCompleteAction;

            fp.AccountingDocumentTypeCode = Common.settings.fibuSapAccountingTypeCode;
            fp.BusinessTransactionTypeCode = Common.settings.fibuSapBusinessTransactionTypeCode;
            fp.SetOfBooks = Common.settings.fibuSapSetOfBooks;
            fp.CommitCode = Common.settings.fibuSapCommitCode;

            fp.SwitchSign = Common.settings.fibuSwitchSign;
            fp.VoraussBeitragSchuld = Common.settings.fibuVoraussBeitragSchuld;
            fp.CostSpaceReplace = Common.settings.costSpaceReplace;
            fp.AccountPrefix = Common.settings.fibuAccountPrefix;
            fp.AccountSuffix = Common.settings.fibuAccountSuffix;

            fp.SplitAllEntries = Common.settings.fibuSplitAllEntries;
            fp.SplitAccount = Common.settings.fibuSplitAccount;

        }

        /// <summary>
        /// bnr and mnr must be numeric text; a parse failure is caught below and returned as a
        /// failed conversion.
        /// </summary>
        public Result finConvert(string inpFile, string bnr, string mnr, string companyId, string outFile) {
            try {
                FibuEnvironment fe = new FibuEnvironment(_mainEnv);

                FibuParameter fp = fe.Parameter;
                // Einstellungen aus Optionen holen
                populateFibuParamsFromSettings(fp);

                fp.ImportFileName = inpFile;
                fp.setBerater(bnr);
                fp.setMandant(mnr);
                fp.SapCompanyId = companyId;
                fp.ExportFileNameBase = outFile;

                fe.Update();

                return this.finConvert(fe);
            }
            catch (Exception e) {
                _log.Error(this, "finStartImport", e);

                return new Result("Fehlschlag bei Buchungsbeleg-Konvertierung:\r\n" + e.Message, e);
            }
        }


        public Result finConvert(FibuEnvironment fe) {
            Result res;

            // The export reads u_sdl_fibu_export, which finStartImport empties before reading the
            // new input; a failed import returns here so no export is attempted.
            res = this.finStartImport(fe);
            if (!res.ok)
                return res;


            return this.finStartExport(fe);
        }

        public Result finStartImport(FibuEnvironment fe) {
            try {
                // neue Session anlegen 
                this.StartSession(fe.Parameter);
                fe.tracker.SessionId = fe.Parameter.SessionId;

                // Datenbank bereinigen
                // Protokoll komplett löschen
                fe.dbVert.ExecuteStmt("delete from u_sdl_protokoll where grad > " + (int)Severity.AUDIT);

                // Finanzbuchhaltungs-Daten löschen
                fe.dbVert.ExecuteStmt("delete from u_sdl_fibu_import");
                fe.dbVert.ExecuteStmt("delete from u_sdl_fibu_export");

                // DtvReader erstellen
                FibuDtvReader docReader = new FibuDtvReader(fe, false);


                return docReader.Execute();
            }
            catch (Exception e) {
                _log.Error(this, "finStartImport", e);

                return new Result("Fehlschlag bei Buchungsbeleg-Import:\r\n" + e.Message, e);
            }
        }

        public Result finStartExport(FibuEnvironment fe) {
            try {
                // These checks run before a session is opened, so a missing or unconfigured
                // template or an unwritable target fails without using a session id.
                string templateName = fe.Parameter.ExcelVoucherTemplateFileName;
                if (String.IsNullOrEmpty(templateName)) {
                    return new Result("Es wurde keine SAP-Vorlage ausgewählt.");
                }
                if (!GlobalProperties.FibuTemplates.ContainsKey(templateName)) {
                    return new Result("Die SAP-Vorlage '" + templateName + "' ist nicht konfiguriert.");
                }

                string outPath = fe.Parameter.ExportFileNameBase;
                if (!Common.CanWriteNewFile(outPath)) {
                    return new Result("Die Zielangabe '" + outPath + "' ist kein gültiger Dateiname. \r\nEventuell besteht keine Schreibberechtigung.");
                }
                // neue Session anlegen 
                this.StartSession(fe.Parameter);
                fe.tracker.SessionId = fe.Parameter.SessionId;

                // ExportEngine erstellen
                FibuSapWriter expWriter = new Finance.FibuSapWriter(fe);

                return expWriter.Execute();
            }
            catch (Exception e) {
                _log.Error(this, "finStartExport", e);

                return new Result("Fehlschlag bei Buchungsbeleg-Export:\r\n" + e.Message, e);
            }
        }
    }
}
