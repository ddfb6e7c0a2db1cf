/*
 * Static entry points tie the converter to its host environment: a SQL connection for a named
 * database, the Excel automation object, the configured directories and detaching a database file.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using De.Torderel.CPWS.Framework.Utils;
using Torderel.Privomex.Custom.CuteBase;

namespace Torderel.Privomex.Custom.SapConv.Platform
{
    public static class EnterpriseAdapter
    {
        #region Database

        //Interface zu EnterpriseConfiguration = DB-Connection-Scheme zur APP
        public static SqlConnection GetConnection(string dbname)
        {
            string msgerr;

            // Yields null instead of throwing when no connection is available; callers must check
            // for null.
            var uConn = DBAccess.GetConnection(dbname, "TORDEREL", out msgerr);
            if (uConn == null)
                return null;
            return uConn.Connection;
        }

        #endregion

        /// <summary>
        /// Kopplung an Torderel-Objekt für Excel-OLE
        /// </summary>
        public static IOleExcelDom GetOleXlDom()
        {
            return new OleXlDom();
        }

        /// <summary>
        /// konfDir goes in as the fallback for all three directories; on success all three are
        /// replaced from the configuration, and any configuration failure is rethrown as
        /// HumanException with the cause attached.
        /// </summary>
        public static void GetAppDirs(ref string konfDir, out string logDir, out string dbDir)
        {
            logDir = konfDir;
            dbDir = konfDir;

            try
            {
                dbDir = Common.AppDtvConfig.CurrentActiveDataDir;
                logDir = Common.AppDtvConfig.LogDir;
                konfDir = Common.AppDtvConfig.KonfigDir;
            }
            catch (Exception e)
            {
                throw new HumanException("Die Anwendung wurde nicht korrekt registriert. ", e);
            }
        }

        public static void DetachDatabase(string dbPath)
        {
            try
            {
                // The key is built from the file name only, e.g. "C:\data\mydb.mdf" gives
                // "D_A_MYDB"; failures in any step are caught and ignored.
                string databaseKey = "D_A_" + Path.GetFileNameWithoutExtension(dbPath).ToUpper();
                string conKey = Globals.ConnectionManager.AddNewGenerateKey(dbPath, databaseKey);
                DBAccess.DetachDatabase(conKey);
            }
            catch { }
        }

    }
}
