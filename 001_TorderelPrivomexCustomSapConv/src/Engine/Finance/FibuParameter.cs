/*
 * Carries the settings of one finance conversion: source and target file names, the numeric keys
 * Berater and Mandant, the session id and run time, the template and file name patterns, and the
 * header values passed to the export. CommandProcessor fills most fields from the application
 * settings and then sets the file names and keys from its arguments. The string setters accept
 * text input, and setSession also stamps the run time.
 */
using System;
using Torderel.Privomex.Custom.CuteBase;

namespace Torderel.Privomex.Custom.SapConv.Engine.Finance {

    /// <summary>
    /// Parameter-Objekt für Finanzwesen-Daten.
    /// </summary>
    public class FibuParameter : Controller.ISessionParameter {

        public string ImportFileName { get; set; }

        public string ExportFileNameBase { get; set; }

        protected int _bnr;
        public int Berater {
            get { return _bnr; }
            set { _bnr = value; }
        }

        protected int _mnr;
        public int Mandant {
            get { return _mnr; }
            set { _mnr = value; }
        }

        protected DateTime _laufZeit;

        protected int _sessId;
        public int SessionId {
            get { return _sessId; }
            set { _sessId = value; }
        }

        /// <summary>
        /// Formats the time taken in setSession; before any setSession call it formats the default
        /// DateTime value.
        /// </summary>
        public String LaufDatum {
            get {
                return _laufZeit.ToString("yyyy-MM-dd_HH:mm:ss");
            }
        }

        public void setBerater(string strBnr) {
            // int.Parse throws FormatException on non-numeric text and OverflowException beyond
            // the Int32 range; setMandant behaves the same, unlike setSession.
            _bnr = int.Parse(strBnr);
        }

        public void setMandant(string strMnr) {
            _mnr = int.Parse(strMnr);
        }

        public void setSession(string sessionNummer) {
            // TryParse leaves SessionId at 0 for unparsable text instead of throwing, and the run
            // time is stamped either way.
            int.TryParse(sessionNummer, out _sessId);
            _laufZeit = DateTime.Now;
        }

        public string CostSpaceReplace { get; set; }

        public string SapCompanyId { get; set; }

        private bool _switchSign;

        public string HeadNotePattern;

        /// <summary>
        /// Name der anzuwendenden Excel-Vorlage oder einfach der Keyname dafür.
        /// </summary>
        public string ExcelVoucherTemplateFileName;

        public string VoucherDestFileNameTemplate;

        /// <summary>
        /// Read by FibuSapWriter.OleDrive after filling: 0 disposes the Excel object, 1 shows its
        /// window in normal size, and any other value leaves Excel as it is.
        /// </summary>
        public int ExcelCompleteAction;

        public bool SwitchSign {
            get { return _switchSign; }
            set { _switchSign = value; }
        }

        /// <summary>
        /// Defaults to true, unlike the other flags here, which start as false.
        /// </summary>
        private bool _voraussBeitragSchuld = true;

        public bool VoraussBeitragSchuld {
            get { return _voraussBeitragSchuld; }
            set { _voraussBeitragSchuld = value; }
        }

        private bool _splitAll;

        public bool SplitAllEntries {
            get { return _splitAll; }
            set { _splitAll = value; }
        }

        public string SplitAccount { get; set; }

        public string AccountPrefix { get; set; }

        public string AccountSuffix { get; set; }

        //
        // FiBu properties
        //

        public string HeaderNote;
        public string SetOfBooks;
        public string AccountingDocumentTypeCode;
        public string BusinessTransactionTypeCode;
        public string CommitCode;

        /// <summary>
        /// The string accessors convert the flags to and from text with StringUtil in both
        /// directions.
        /// </summary>
        public void setSwitchSign(string sBool) {
            _switchSign = StringUtil.StrToBool(sBool);
        }

        public string getSwitchSign() {
            return StringUtil.BoolToStr(_switchSign);
        }

        public void setVoraussBeitragSchuld(string sBool) {
            _voraussBeitragSchuld = StringUtil.StrToBool(sBool);
        }

        public string getVoraussBeitragSchuld() {
            return StringUtil.BoolToStr(_voraussBeitragSchuld);
        }
    }
}
