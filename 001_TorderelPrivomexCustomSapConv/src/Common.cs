/*
 * Brings the application up in a fixed order and keeps the results in static state that the rest
 * of the program reads. StartUp first builds the configuration, because the usage checks, logging,
 * database setup and lock file all read directories from it. It then takes the single-user lock,
 * runs the version query in EnsureExcel, migrates the database, builds MainEnvironment and
 * CommandProcessor, and clears the import and export tables. A failed version query is held back
 * and rethrown at the very end, so it never stops the later steps. ReleaseAppLock undoes the lock
 * at shutdown.
 */
using System;
using System.Data.SqlClient;
using Torderel.Privomex.Custom.CuteBase;
using Torderel.Custom.Privomex.CPWS_SapTorderelKonverter.All;
using System.Collections.Generic;
using Torderel.Privomex.Custom.SapConv.Engine.Controller;




namespace Torderel.Privomex.Custom.SapConv
{
	/// <summary>
	/// Description of Common.
	/// </summary>
	public static class  Common
	{
        /// <summary>
        /// APP_KEYNAME_DFL is both the log file name base here and Program's Setup.Name.
        /// APP_COMPONENT_ID is both the configuration component and the first id checked in
        /// EnsureNuko.
        /// </summary>
        public const string APP_KEYNAME_DFL = "SapTorderelCvByD";
        public const string APP_COMPONENT_ID = "P0000134";
        public const string APP_DATACATEGORY = "Data";
        public const string APP_REGISTRY_VER = "1.0";
        public const string DB_MATCH_VERSION = "2.00";
		
	    private static De.Torderel.CPWS.Framework.Utils.ConfigDBNet _appDtvConfig;
		
	    // Excel Info
	    private static int _excelVersionMajor = 0;
	    private static int _excelVersionMinor = 0;
	    private static De.Torderel.CPWS.Framework.Utils.NuKo      _nuko;
        private static CommandProcessor _cmdProcessor;
        private static MainEnvironment _mainEnv;		
        private static Torderel.Privomex.Custom.SapConv.All.GlobalProperties _settings = new Torderel.Privomex.Custom.SapConv.All.GlobalProperties();

        public static De.Torderel.CPWS.Framework.Utils.ConfigDBNet AppDtvConfig
        {
            get { return Common._appDtvConfig; }
        }

	    public static int ExcelVersionMajor
	    {
	        get { return _excelVersionMajor; }
	    }
        public static int ExcelVersionMinor
        {
            get { return _excelVersionMinor; }
        }

        public static De.Torderel.CPWS.Framework.Utils.NuKo Nuko
        {
	        get { return Common._nuko; }
	    }
        public static CommandProcessor CmdProcessor {
            get { return _cmdProcessor; }
        }
        public static MainEnvironment MainEnv {
            get { return _mainEnv; }
        }
        /// <summary>
        /// This dereferences _mainEnv, so it throws until SupplySettings has built the environment.
        /// Program reads it only inside try blocks.
        /// </summary>
        public static MainParameter MainParam {
            get { return _mainEnv.MainParam; }
        }
        public static Torderel.Privomex.Custom.SapConv.All.GlobalProperties settings {
            get { return Common._settings; }
        }
	    //Console-Fenster im Programm anzeigen oder verstecken.
        [System.Runtime.InteropServices.DllImport("kernel32", SetLastError = true)]
        static extern bool AllocConsole();


        [System.Runtime.InteropServices.DllImport("kernel32", SetLastError = true)]
        public static extern bool FreeConsole();

        [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true)]
        static extern bool AttachConsole(uint dwProcessId);
        private const uint ATTACH_PARENT_PROCESS = 0xFFFFFFFF;
        private const int ERROR_ACCESS_DENIED = 5;
        /// <summary>
        /// Tries to attach to the parent process's console so that output from a command-line start
        /// goes to the calling window. Only when that attach fails with ERROR_ACCESS_DENIED does it
        /// allocate a console of its own. Any other failure leaves the process without a console
        /// and shows nothing. SetLastError on the imports is what lets GetLastWin32Error read the
        /// code.
        /// </summary>
        public static void AllocateConsole()
        {
            if (!AttachConsole(ATTACH_PARENT_PROCESS))
            {
                if (System.Runtime.InteropServices.Marshal.GetLastWin32Error() == ERROR_ACCESS_DENIED)
                {
                    if (!AllocConsole())
                    {
                        System.Windows.Forms.MessageBox.Show("Standard-Ausgabekanal kann nicht angeschlossen werden.", "Programmstart", System.Windows.Forms.MessageBoxButtons.OK,
                                     System.Windows.Forms.MessageBoxIcon.Stop);
                    }
                }
            }
        }


	    public static void StartUp() {
            // Fehler der Excel-Abfrage werden hier vorgemerkt
	        Exception expFehlerExcel = null;

            // Grundfunktionalität aufsetzen
            EnsureConfiguration();
            // EnsureNuko, EnsureLogging, EnsureDatabase and EnsureSingleUser all read
            // _appDtvConfig, so EnsureConfiguration must have run before them.
            EnsureNuko();
            EnsureLogging();

	        De.Torderel.CPWS.Framework.Utils.DBFunctions  dbSetup = EnsureDatabase();
            // A lock conflict throws SecurityException out of StartUp here, before the migration
            // and SupplySettings run.
            EnsureSingleUser();
	        // Excel-Abfrage darf StartUp nicht abbrechen.
	        try
	        {
	            EnsureExcel();
	        }
	        catch (Exception excFehlerExcel)
	        {
	            expFehlerExcel = excFehlerExcel;
	        } 
	        
	        // Failures in migration, SupplySettings or cleanup are written to the fatal log and
	        // not rethrown, so Program still goes on to open the main form. Without an environment
	        // there is no log yet, and the failure goes on to Program, which shows it.
	        try
	        {
                DbMigrateSupport.checkTransform(dbSetup);
	            SupplySettings();
                // cleanup import und export tables
                CleanTempData();
	        }
	        catch (Exception exc)
	        {
                if (_mainEnv == null)
                    throw;
                // Fehlerbehandlung gem. Projektstandard StartUp-Methode
                _mainEnv.log.Fatal("Common", "StartUp", exc, "Fehlschlag beim Programmstart");
	        }
	        // The held-back version-query error is thrown only after everything else has run.
	        // Program's general catch reports it and still opens the main form.
	        if (expFehlerExcel != null) {
	            throw expFehlerExcel;
	        }
	    }

	    /// <summary>
	    /// Excel-Application temporär starten, um die Version aus der Registry zu ermitteln
	    /// </summary>
	    private static void EnsureExcel()
	    {
	        Torderel.Privomex.Custom.SapConv.Platform.IOleExcelDom oleDom;
	        try
	        {
	            // Any failure to start the OLE object becomes a HumanException with a readable
	            // message. The object is disposed only after its version string has been read.
	            oleDom = new Torderel.Privomex.Custom.SapConv.Platform.OleXlDom(false);
	        }
	        catch (Exception exc)
	        {
	            throw new HumanException("Fehler bei der Abfrage der installierten Microsoft Excel-Version", exc);
	        }
	        VersionToMajorMinor(oleDom.GetExcelAppVersionInfo(), out _excelVersionMajor, out _excelVersionMinor);
	        oleDom.dispose();
	    }
	    /// <summary>
	    /// Splits a version string at its first dot into two integers, and parts that don't parse
	    /// become 0. Example: "16.0" gives 16 and 0, "16.5" gives 16 and 5, "14.25" gives 14 and 25;
	    /// a version ending in its dot keeps the default minor "0".
	    /// </summary>
	    public static void VersionToMajorMinor(string version, out int imajor, out int iminor) {
	        int i = version.IndexOf('.');
	        string smajor = "";
	        string sminor = "0";
	        if (i > 0) {
	            smajor = version.Substring(0, i);
	        }
	        if (i < (version.Length - 1)) {
	            sminor = version.Substring(i+1);
	        }
	        System.Int32.TryParse(smajor, out imajor);
	        System.Int32.TryParse(sminor, out iminor);
	    }
        /// <summary>
        /// Empties both transfer tables at every start, so rows from an earlier run never mix into
        /// a new import or export.
        /// </summary>
        private static void CleanTempData() {
            _mainEnv.dbVert.ExecuteStmt("delete from u_sdl_fibu_import");
            _mainEnv.dbVert.ExecuteStmt("delete from u_sdl_fibu_export");
        }

        /// <summary>
        /// Held open for the whole process. The open handle on appLock.dat is the lock itself, and
        /// only ReleaseAppLock closes it.
        /// </summary>
        public static System.IO.StreamWriter AppLock;
	    private static void EnsureSingleUser() {
	         string userName = SetAppLock();
             if (!String.IsNullOrEmpty(userName))  {
                 throw new Torderel.Custom.Privomex.CPWS_SapTorderelKonverter.All.SecurityException("Die Anwendung ist durch den Benutzer '" + userName + "' gesperrt.", All.ErrorCodes.SingleUserLock);
             }
	    }

        /// <summary>
        /// Returns null when this process got the lock, otherwise the user name read from
        /// userName.txt. Opening appLock.dat for writing fails while another instance still holds
        /// it open, and that failure is taken as "locked". After success the current principal's
        /// name is written so the next instance can report it.
        /// </summary>
        public static string SetAppLock() {
            string dataDirPath = _appDtvConfig.CurrentActiveDataDir;
            System.IO.StreamWriter appLock = null;
            try {
                appLock = new System.IO.StreamWriter(dataDirPath + @"\appLock.dat");
                // A byte lock as well, for runtimes that keep the share mode within one process (Mono).
                ((System.IO.FileStream)appLock.BaseStream).Lock(0, 1);
                AppLock = appLock;
            }
            catch (Exception) {
                if (appLock != null) appLock.Close();
                System.IO.StreamReader sr = new System.IO.StreamReader(dataDirPath + @"\userName.txt");
                string resultUserName = sr.ReadLine();
                sr.Close();
                return resultUserName; //this is already locked, so we are not able to open a file in write mode
            }
            System.IO.StreamWriter swUserName = new System.IO.StreamWriter(dataDirPath + @"\userName.txt");
            swUserName.WriteLine(System.Threading.Thread.CurrentPrincipal.Identity.Name);
            swUserName.Close();
            return null;
        }
        /// <summary>
        /// Does nothing unless this process holds the lock, so a refused instance never deletes the
        /// other user's files. Delete errors are ignored, since closing the handle has already
        /// released the lock.
        /// </summary>
        public static void ReleaseAppLock() {
            string dataDirPath = _appDtvConfig.CurrentActiveDataDir;
            if (AppLock != null) {
                AppLock.Close();
                AppLock = null;
                try {
                    System.IO.File.Delete(dataDirPath + @"\appLock.dat");
                    System.IO.File.Delete(dataDirPath + @"\userName.txt");
                } catch {
                }
            }
        }

        /// <summary>
        /// Builds the component configuration that the later setup steps and the lock file read
        /// their directories from. It then makes sure the data, configuration and log directories
        /// exist, throwing the framework's error message for the first one that can't be created.
        /// </summary>
        private static void EnsureConfiguration() { 
            //Grundbereitstellung der Konfiguration abhängig vom Anwendungskontext
            _appDtvConfig = new De.Torderel.CPWS.Framework.Utils.ConfigDBNet(
                                                new De.Torderel.CPWS.Framework.Utils.ConfigDBCompSpec(
                                                    APP_COMPONENT_ID, APP_DATACATEGORY, APP_REGISTRY_VER));



            //alle üblichen Verzeichnisse vorhanden ?
            De.Torderel.CPWS.Framework.Utils.Result result;
            result = De.Torderel.CPWS.Framework.Utils.FileIO.EnsureDirectoryExists(_appDtvConfig.CurrentActiveDataDir);
            if (!result.OpSucceeded) 
            {
                throw new Exception(result.ErrMsg);
            }
            result = De.Torderel.CPWS.Framework.Utils.FileIO.EnsureDirectoryExists(_appDtvConfig.KonfigDir);
            if (!result.OpSucceeded) 
            {
                throw new Exception(result.ErrMsg);
            }
            result = De.Torderel.CPWS.Framework.Utils.FileIO.EnsureDirectoryExists(_appDtvConfig.LogDir);
            if (!result.OpSucceeded) 
            {
                throw new Exception(result.ErrMsg);
            }
        }

        /// <summary>
        /// Signs on with the Client and Mandant scopes, widens the principal with the PRIVOMEXConfig
        /// component, then checks program rights for this component and for PRIVOMEXConfig's component.
        /// Either refusal throws a message-only SecurityException, unlike the lock conflict's code
        /// 24513.
        /// </summary>
        private static void EnsureNuko()
        {
            //Anmelden beim Nuko
            List<Torderel.Framework.Security.AuthorizationEntryScope> Scopes =
                new List<Torderel.Framework.Security.AuthorizationEntryScope>();
            Scopes.Add(Torderel.Framework.Security.AuthorizationEntryScope.Client);
            Scopes.Add(Torderel.Framework.Security.AuthorizationEntryScope.Mandant);

            //Wir benötigen zusätzlich Dienst- und Wirtschaftsdaten-Verzeichnis von PRIVOMEX.
            De.Torderel.CPWS.Framework.Utils.ConfigDBNet PRIVOMEXConfig = new De.Torderel.CPWS.Framework.Utils.ConfigDBNet(De.Torderel.CPWS.Framework.Utils.ConfigDBCompSpec.GetPRIVOMEXSpec());
            _nuko = new De.Torderel.CPWS.Framework.Utils.NuKo(_appDtvConfig, Scopes);
            _nuko.ExtendNuKoPrincipal(PRIVOMEXConfig, Scopes);
        if (!_nuko.CheckProg(APP_COMPONENT_ID))
            {
                throw new SecurityException("Programm gesperrt!");
            }
            if (!_nuko.CheckProg(PRIVOMEXConfig.ComponentId)) {
                throw new SecurityException("Programm gesperrt!");
            }
        }

        /// <summary>
        /// Clears all existing loggers before adding the file logger, so loggers are never doubled.
        /// The log goes into LogDir, which EnsureConfiguration has already created, at level Info
        /// with APP_KEYNAME_DFL as the file name base.
        /// </summary>
        private static void EnsureLogging() {
            //Logging parametrieren
            De.Torderel.CPWS.Framework.Utils.LoggingService.RemoveAllLoggers();
            //Dateilog einrichten
            string logFileNameBase = APP_KEYNAME_DFL;
            De.Torderel.CPWS.Framework.Utils.Result result = De.Torderel.CPWS.Framework.Utils.LoggingService.SetupFileLogging(
                                                                    _appDtvConfig.LogDir
                                                                    , logFileNameBase
                                                                    , De.Torderel.CPWS.Framework.Utils.LogLevelEnum.Info
                                                                    , new TimeSpan(1, 0, 00)
                                                                    , 90
                                                                    );
            if (!result.OpSucceeded)
            {
                throw new Exception(result.ErrMsg);
            }

        }

        /// <summary>
        /// The returned object is handed to DbMigrateSupport.checkTransform in StartUp. Its file
        /// name matches the one SupplySettings puts into ConverterDbFileName.
        /// </summary>
        public static De.Torderel.CPWS.Framework.Utils.DBFunctions EnsureDatabase() {
            return new De.Torderel.CPWS.Framework.Utils.DBFunctions(
                                                    _appDtvConfig 
                                                    , "SapTorderelCvByD.MDF"
                                                    , @"DbSetup\dbmake.xml"
                                                    , "DbSetup");
        }


        
        /// <summary>
        /// Initialize parameters, environment and command processor.
        /// </summary>
        public static void SupplySettings()
        {
            string appDataDir = "";
            string logDir, dataDir;
            // Each of the three stages below catches its own error and appends the message to aus,
            // so later stages still run. The collected text is thrown as one exception only after
            // the command processor exists and the settings are written, or at once when the
            // environment could not be built.
            MainParameter mainPara = new MainParameter();
            System.Text.StringBuilder aus  	= new System.Text.StringBuilder();

            // Die  MainOberfläche braucht den Log-Fileverzeichnis, daher wird es hier extra ausgelesen
            try {
                Torderel.Privomex.Custom.SapConv.Platform.EnterpriseAdapter.GetAppDirs(ref appDataDir, out logDir, out dataDir);
                mainPara.LogDir = logDir;
                mainPara.LogFile =  "sapdatcv_log.log";
                mainPara.ConverterDbFileName = System.IO.Path.Combine(dataDir, "SapTorderelCvByD.MDF");
				mainPara.KonfigDir = appDataDir;
                settings.appLogFileFull = mainPara.LogFileName;
                settings.appDatabaseFileFullConverter = mainPara.ConverterDbFileName;
            } catch (Exception e1) {
                aus.Append(e1.Message);
                aus.Append("\r\n");
            }
            try {
                _mainEnv = new MainEnvironment(mainPara);
                if (MainEnv.dbVert != null) {
                    Torderel.Privomex.Custom.SapConv.All.GlobalProperties.ReadSettingsDb(MainEnv);
                }
            } catch (Exception e1) {
                aus.Append(e1.Message);
                aus.Append("\r\n");
            }
            // Set again outside the first try so they hold mainPara's values even when GetAppDirs
            // failed.
            settings.appLogFileFull = mainPara.LogFileName;
            settings.appDatabaseFileFullConverter = mainPara.ConverterDbFileName;
            // Forced to false after the stored settings were read. Program detaches the database
            // at exit only while this is true.
            settings.appAutoDetachDb = false;
            try
            {
                CommandProcessor.populateMainParamsFromSettings(mainPara);
            }
            catch (Exception e3) {
                aus.Append(e3.Message);
                aus.Append("\r\n");
            }
            
            

            // Without an environment the collected errors are thrown at once.
            if (_mainEnv == null)
                throw new Exception(aus.ToString());
            _mainEnv.UpdateLogger();
            // The command processor is built from MainEnv here and exposed through CmdProcessor,
            // which Program and InfoDialog read.
            _cmdProcessor = new CommandProcessor(MainEnv);
            // Runs before the collected errors are thrown, so settings are written even when an
            // earlier stage failed.
            All.PropertyDictionary.WriteSettingsDb(MainEnv);
            if (aus.Length != 0) {
                throw new Exception(aus.ToString());
            }
        }

        /// <summary>
        /// Determine whether a new file might be created.
        /// Returns false, if file exists, or IO errors occur (access denied, path not found, etc)
        /// </summary>
        /// <param name="dstFileName"></param>
        /// <returns></returns>
		public static bool CanWriteNewFile(String dstFileName)
		{
            // Wenn die Datei schon existiert, möglicherweise nicht ersetzbar!
            if (System.IO.File.Exists(dstFileName)) return false;

            // Probes by creating the file and deleting it again at once; any exception during
            // create or delete yields false.
            try
            {
                System.IO.File.Create(dstFileName).Close();
                System.IO.File.Delete(dstFileName); // Man will ja keinen Schmutz hinterlassen
                return true;	// es geht..!
            }
            catch (System.Exception)
            {
            }
            return false;
        }

    }
}
