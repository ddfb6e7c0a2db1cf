/*
 * Rebuilds the application database when its stored version differs from the one this code
 * expects, carrying user configuration across. checkTransform dumps the rows of the tables in
 * srcTblNames to an XML file in the log directory and detaches and deletes the old database. It
 * then takes the database from Common.EnsureDatabase, bulk-copies the dumped rows back and rereads
 * the settings. Saving and loading must use the same table list and file name, and both exclude
 * the reserved property rows.
 */
using System;
using System.IO;
using System.Windows.Forms;

using System.Data;
using System.Data.SqlClient;

using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv.All;

using De.Torderel.CPWS.Framework.Utils;

namespace Torderel.Privomex.Custom.SapConv.Engine.Controller {
    public class DbMigrateSupport {

        /// <summary>
        /// Tables whose rows survive an upgrade; loadCustomState empties and refills each of them,
        /// so any table listed here must exist in the new database.
        /// </summary>
        static readonly String[] srcTblNames = new String[] {
							"u_sdl_property",
							"u_sdl_sequence",
            "u_sdl_map_company"  // SAP site mapping
						};


        ///<summary>Datenbankstruktur anpassen</summary>
        public static void checkTransform(DBFunctions dbFun) {

            // aktuelle Version bestimmen
            String dbVersValue = dbFun.GetResultScalar("select prop_value from TORDEREL.u_sdl_property where prop_name='_DATABASE_VERSION'") as String;

            // Any mismatch triggers the full rebuild, including a missing version row (null) and
            // any older or newer value, because the versions are compared only for equality.
            String appVersValue = Common.DB_MATCH_VERSION;

            if (dbVersValue != appVersValue) {
                // Upgrade
                // Dateinamen des aktuellen Datenbank merken
                String srcDbFile = dbFun.Connection.DatabasePathName;

                SqlConnection aktConn = dbFun.Connection.Connection;
                aktConn.Close(); // Verbindung verwendet Dateien etc.

                DbHelper dbAccess = new DbHelper(aktConn);

                // 1) Eigenheiten der Database sichern
                String configDir = Common.AppDtvConfig.LogDir;
                // The dump is written before anything is deleted, so a failure while saving throws
                // out of checkTransform with the old database still in place.
                saveCustomState(dbAccess, configDir);


                dbAccess.CloseConnectionSafe();

                // 2) Die Database löschen!
                String srcDbKeyName = "D_A_" + Path.GetFileNameWithoutExtension(srcDbFile).ToUpper();

                String shellConnIdent = Globals.ConnectionManager.AddNewGenerateKey(srcDbFile, srcDbKeyName);
                // Detach, then delete; either failing throws with the returned error message, and
                // once the delete succeeds the old rows exist only in the XML dump.
                De.Torderel.CPWS.Framework.Utils.Result dbOp = DBAccess.DetachDatabase(shellConnIdent);
                if (!dbOp.OpSucceeded) {
                    throw new Exception(dbOp.ErrMsg);
                }
                dbOp = DBAccess.DeleteDatabase(shellConnIdent);
                if (!dbOp.OpSucceeded) {
                    throw new Exception(dbOp.ErrMsg);
                }

                // 3) Mit neuer Database verbinden.
                dbFun = Common.EnsureDatabase();
                SqlConnection newConn = dbFun.Connection.Connection;

                newConn.Close();
                dbAccess = new DbHelper(newConn);
                try {
                    // 4) Eigenheiten wieder zurücklesen => resume
                    loadCustomState(dbAccess, configDir);
                }
                catch (Exception e) {
                    CuteBase.Log.Error("DbMigrateSupport", "checkTransform", e);
                    MessageSwitch.Show(
                        "Die Konfigurationsdaten konnten nicht vollständig aus der alten Datenbankversion übernommen werden.",
                        "Fehler bei der Versionsanpassung",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
            }
        }

        public static void saveCustomState(DbHelper dbVert, string dstDir) {
            DataSet cpyDs = new DataSet("CustomConfiguration");

            // Tabellen lesen
            foreach (string tbl in srcTblNames) {
                string stmt;
                // The version and current-user rows are left out of both the dump and the later
                // delete, so the new database keeps its own values for them.
                if ("u_sdl_property".Equals(tbl)) {
                    stmt = "select * from TORDEREL." + tbl + " where prop_name <> '"
                        + "_DATABASE_VERSION" + "' "
                        + " and prop_name <> '"
                        + "_CURRENT_USER" + "' ";
                }
                else {
                    stmt = "select * from TORDEREL." + tbl;
                }
                DataTable dt = new DataTable(tbl);
                dbVert.GetDataAdapter(stmt).Fill(dt);
                cpyDs.Tables.Add(dt);
            }

            // Written without a schema, so reading it back infers every column as text, and a
            // table with no rows leaves nothing in the file.
            cpyDs.WriteXml(System.IO.Path.Combine(dstDir, "ConfigTblDump.xml"));
        }

        public static void loadCustomState(DbHelper dbVert, string srcDir) {

            string srcFile = System.IO.Path.Combine(srcDir, "ConfigTblDump.xml");

            DataSet cpyDs = new DataSet("CustomConfiguration");
            cpyDs.ReadXml(srcFile);

            SqlBulkCopy sqbcp = new SqlBulkCopy(dbVert.Connection);

            // DeltaTables ersetzen, Fremdtabellen entfernen
            foreach (string tbl in srcTblNames) {
                DataTable dt = cpyDs.Tables[tbl];
                // A table absent from the dump, for example one that was empty when saved, is
                // skipped, and its rows in the new database stay untouched.
                if (dt != null) {

                    string stmt;
                    if ("u_sdl_property".Equals(tbl)) {
                        stmt = "delete from TORDEREL." + tbl + " where prop_name <> '"
                            + "_DATABASE_VERSION" + "' "
                            + " and prop_name <> '"
                            + "_CURRENT_USER" + "' ";
                    }
                    else {
                        stmt = "delete from TORDEREL." + tbl;
                    }
                    dbVert.ExecuteStmt(stmt);

                    sqbcp.DestinationTableName = "TORDEREL." + tbl;
                    // Columns are mapped by name and only where the destination table has them, so
                    // columns dropped in the new version are skipped and new columns are left to
                    // the database.
                    setupCanonicalColumnMappings(sqbcp, dt, dbVert);
                    sqbcp.WriteToServer(dt);
                }
            }

            // Settings are reread so the restored properties take effect in the running
            // application; during the start-up there is no environment yet, and SupplySettings reads them.
            if (Common.MainEnv != null)
                GlobalProperties.ReadSettingsDb(Common.MainEnv);
        }

        private static void setupCanonicalColumnMappings(SqlBulkCopy sqbcp, DataTable dt, DbHelper dbVert) {
            // top 1 is enough because only the column layout is used; the table may even be empty.
            string stmt = "select top 1 * from " + sqbcp.DestinationTableName;
            DataTable destLayout = dbVert.GetDataTable(stmt);
            sqbcp.ColumnMappings.Clear();
            foreach (DataColumn dtc in dt.Columns) {
                string colName = dtc.ColumnName;
                if (destLayout.Columns.Contains(colName)) {
                    sqbcp.ColumnMappings.Add(colName, colName);
                }
            }
        }


    }
}
