/*
 * Reads and stores the mapping between a key pair (bnr, mnr) and a company id in
 * u_sdl_map_company, and builds the destination file name and header note from configured format
 * patterns. Both patterns get String.Format arguments in a fixed order: company id, posting date,
 * source file, bnr, mnr and an empty string. The posting date comes from a scalar query on
 * u_sdl_fibu_export, so these names carry a date only while that table holds rows.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;

using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv.All;


namespace Torderel.Privomex.Custom.SapConv.Engine.Finance {
    public class FinHelper {

        private DbHelper _dbAccess;
        private ILog _log;

        public FinHelper(DbHelper dbAccess, ILog log) {
            _log = log;
            _dbAccess = dbAccess;
        }

        public DbHelper AppDbAccess {
            get { return _dbAccess; }
        }

        /// <summary>
        /// Returns company_id of the first matching row, or null when no row matches; a database
        /// null in that column gives an empty string through ToString.
        /// </summary>
        public string GetSapKeys(int beraterNr, int mandantNr) {
            string companyId = null;
            try {
                string sqlStmt = String.Format("select * from torderel.u_sdl_map_company "
                      + "where bnr={0} and mnr={1}", beraterNr, mandantNr);

                SqlDataReader dr = _dbAccess.GetDataReader(sqlStmt);
                if (dr.Read()) {
                    companyId = dr["company_id"].ToString();
                }
                dr.Close();
            }
            catch (Exception e) {
                _log.Error(this, "GetSapKeys", e);
                throw;
            }
            return companyId;
        }

        /// <summary>
        /// Reverse lookup by company id, where a null id is searched as an empty string. bnr and
        /// mnr stay 0 when nothing matches, and a non-numeric stored value makes Int32.Parse throw,
        /// which is logged and rethrown.
        /// </summary>
        public bool FindSapSite(string companyId, out int bnr, out int mnr) {
            bool found = false;
            try {
                bnr = 0;
                mnr = 0;
                string sqlStmt = String.Format("select * from torderel.u_sdl_map_company "
                      + "where company_id='" + (companyId == null ? "" : companyId.Replace("'", "''")) + "'");

                SqlDataReader dr = _dbAccess.GetDataReader(sqlStmt);
                if (dr.Read()) {
                    string colValue = dr["bnr"].ToString();
                    bnr = Int32.Parse(colValue);
                    colValue = dr["mnr"].ToString();
                    mnr = Int32.Parse(colValue);
                    found = true;
                }
                dr.Close();
            }
            catch (Exception e) {
                _log.Error(this, "FindSapSite", e);
                throw;
            }
            return found;
        }

        public void LearnCompanyMapping(int bnr, int mnr, string companyId) {
            try {
                string stmt = "select company_id from u_sdl_map_company where bnr = " + bnr + " and mnr = " + mnr;
                // Insert-or-update: a null scalar means no row exists for the pair and one is
                // inserted; otherwise the company_id of the existing row is overwritten.
                if ((string)_dbAccess.GetStmtScalar(stmt) == null) {
                    stmt = "insert into u_sdl_map_company (bnr, mnr, company_id) "
                        + " values (" + bnr + ", " + mnr + ","
                        + DbHelper.GetStrSql(companyId) + ")";
                    _dbAccess.ExecuteStmt(stmt);
                }
                else {
                    stmt = "update u_sdl_map_company "
                        + " set company_id=" + DbHelper.GetStrSql(companyId)
                        + " where bnr = " + bnr + " and mnr=" + mnr;
                    _dbAccess.ExecuteStmt(stmt);
                }
            }
            catch (Exception e) {
                _log.Error(this, "learnCompanyMapping", e);
                throw;
            }
        }

        /// <summary>
        /// Erster Versuch, aus dem Dateinamen die Mapping-Information abzuleiten.
        /// </summary>
        public string FibuGuessKeysFromFileName(string fname, out int bnr, out int mnr) {
            bnr = 0;
            mnr = 0;
            // Splits on underscores and dots, so 123_4567_x.csv gives 123, 4567, x and csv, which
            // yields bnr 123 and mnr 4567 and the mapping for that pair. The non-short-circuit &
            // runs both parses; a failed parse leaves its value at 0, and the database is queried
            // only when both succeed.
            string[] parts = fname.Split(new Char[] { '_', '.' });
            if (parts.Length >= 2) {
                if (Int32.TryParse(parts[0], out bnr) & Int32.TryParse(parts[1], out mnr)) {
                    return GetSapKeys(bnr, mnr);
                }
            }
            return null;
        }

        public string FormatDestFileFull(string companyId, string srcfile) {
            return FormatDestFileFull(companyId, srcfile, 0, 0);
        }

        /// <summary>
        /// Example: pattern {0}_{2}, company id C1 and source c:\in\123_45.csv give C1_123_45. The
        /// extension of the configured template is then appended, or .xls when that key is not
        /// configured.
        /// </summary>
        public string FormatDestFileFull(string companyId, string srcfile, int bnr, int mnr) {
            string outFmt = Common.settings.fibuSapVoucherDestFileNameTemplate;

            string destFileName = "";
            try {
                srcfile = System.IO.Path.GetFileNameWithoutExtension(srcfile);

                string postingDate = GetPostingDate();
                destFileName = String.Format(outFmt, companyId, postingDate, srcfile, bnr, mnr, "");

                string templateName = Common.settings.fibuSapVoucherEmptySource;
                if(GlobalProperties.FibuTemplates.ContainsKey(templateName)) {
                    FibuTemplateInfo templateInfo = GlobalProperties.FibuTemplates[templateName];
                    return destFileName + templateInfo.fileExt;
                }
                else {
                    return destFileName + ".xls";
                }
            }
            catch (Exception e) {
                CuteBase.Log.Error(null, "FormatDestFileFull", e);
            }
            return destFileName;
        }

        /// <summary>
        /// Same arguments as the file name, but srcfile is used as given, with path and extension;
        /// errors are logged and give an empty string.
        /// </summary>
        public string FormatHeaderNote(string companyId, string srcfile, int bnr, int mnr) {
            string outMsg = "";
            string outFmt = Common.settings.fibuHeadNotePattern;
            try {
                string postingDate = GetPostingDate();

                outMsg = String.Format(outFmt, companyId, postingDate, srcfile, bnr, mnr, "");

            }
            catch (Exception e) {
                _log.Error(this, "FormatHeaderNote", e);
            }
            return outMsg;
        }

        private string GetPostingDate() {
            try {
                string query = "select posting_date from TORDEREL.u_sdl_fibu_export ";
                object scalar = _dbAccess.GetStmtScalar(query);

                // The scalar is formatted as yyyyMMdd in the invariant culture; a null scalar from
                // an empty table formats as an empty string.
                return String.Format(CultureInfo.InvariantCulture, "{0:yyyyMMdd}", scalar);
            }
            catch (Exception e) {
                _log.Error(this, "GetPostingDate", e);
            }
            return "";
        }
    }
}
