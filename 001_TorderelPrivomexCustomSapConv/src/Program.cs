/*
 * Main builds the single Program instance and runs the framework application, which calls Start.
 * Start runs Common.StartUp and handles failures in two ways: a SecurityException shows a stop
 * message and ends without a main form, while any other startup error is reported but the main
 * form still opens. After the form closes, Start records the end audit, releases the lock, saves
 * settings and may detach the database. Each error path tries to log, and it appends the log file
 * name only if that logging succeeded.
 */
using System;
using System.Windows.Forms;
using Torderel.Framework.ApplicationModel;
using Torderel.Framework.ConfigurationModel;
using Torderel.Framework.WorkItemModel;
using De.Torderel.CPWS.Framework.Utils;
using Torderel.Custom.Privomex.CPWS_SapTorderelKonverter.All;
using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.SapConv.Skin;

namespace Torderel.Privomex.Custom.SapConv
{
	class Program : Application<WorkItem>
	{
        /// <summary>
        /// Set once in Main. TheMainForm reads _mainForm through it, which is null until Start has
        /// created the form.
        /// </summary>
        static Program _instance;
        public static Program Instance { get { return _instance; } }
        MainForm _mainForm;
        public static MainForm TheMainForm { get  { return _instance._mainForm; }  }
        private string[] _args;
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
		static void Main(string[] args)
		{
            _instance = new Program(args);
            _instance.Run();
		}

        /// <summary>
        /// Replaces the default configuration profile before the framework setup uses it, and names
        /// the application with APP_KEYNAME_DFL.
        /// </summary>
        public Program(string[] args) 
        {
            //override default configuration profile, see the call to: base.Setup(Setup settings); 
            this.ConfigurationProfile = new AppConfigProfile();

            this.Setup.Name = Common.APP_KEYNAME_DFL; 
            _args = args;
        }

        protected override void Start()
        {
            const string STARTUPERROR = "Programmstart";
            try
            {
                // Any command-line argument switches MessageSwitch to console output. The console
                // is attached before StartUp so that startup messages can reach it.
                MessageSwitch.UseConsole = (_args.Length != 0);
                Common.AllocateConsole();
                Globals.InitWithoutCCManager(this.RootWorkItem);
				Common.StartUp();
            }
            catch (SecurityException exc)
            {
                string message;
                string alert = null;
                // 24513 is the code EnsureSingleUser throws when another user holds the lock, and
                // its message already names that user, so it is shown alone. The other
                // SecurityException in StartUp comes from refused program rights and gets the
                // generic explanation first.
                if (exc.ErrorCode == ErrorCodes.SingleUserLock)
                {
                    message = exc.Message;
                    alert = message;
                }
                else {
                    message = "Das Programm kann aufgrund der Berechtigungseinstellungen der Nutzungskontrolle nicht gestartet werden.\r\n";
                    alert = message +
                            "\r\n" +
                            exc.Message;
                }
                // MainEnv may not exist yet, because a SecurityException leaves StartUp before
                // SupplySettings. A failed log write is swallowed, and the log hint is then left
                // off.
                try
                {
                    Common.MainEnv.log.Fatal("Program", "Main", exc, message);
                    alert = alert + "\r\nSiehe Log-Datei '" + Common.MainParam.LogFileName + "'";
                }
                catch
                {
                }

                MessageSwitch.Show(alert, STARTUPERROR,
                                 System.Windows.Forms.MessageBoxButtons.OK,
                                 System.Windows.Forms.MessageBoxIcon.Stop);
                // No main form and no ReleaseAppLock here. A lock conflict means this process
                // never held the lock, and a rights refusal happens in EnsureNuko, before
                // EnsureSingleUser takes it.
                return;
            }
            catch (Exception exc)
            {

                // General startup errors fall through to the main form, so the user is warned that
                // not all functions may work.
                string message = "Das Programm konnte nicht alle Initialisierungen erfolgreich durchführen.\r\n" +
                                 "Der ordnungsgemäße Ablauf sämtlicher Funktionen kann nicht gewährleistet werden.\r\n";
                string alert = message +
                               "\r\n" +
                               exc.Message;

                try
                {
                    Common.MainEnv.log.Fatal("Program", "Main", exc, message);
                    alert = alert + "\r\nSiehe Log-Datei '" + Common.MainParam.LogFileName + "'";
                }
                catch
                {
                }

                MessageSwitch.Show(alert, STARTUPERROR,
                                 System.Windows.Forms.MessageBoxButtons.OK,
                                 System.Windows.Forms.MessageBoxIcon.Stop);
            }
            try
            {
                // Needs MainEnv and CmdProcessor from SupplySettings. If they are missing, the
                // error lands in the catch below instead of opening the form.
                Common.MainEnv.tracker.addAudit(CuteBase.Info.AUFGABEN_GSTART);
                _mainForm = new MainForm(Common.MainEnv, Common.CmdProcessor);
                System.Windows.Forms.Application.Run(_mainForm);

                //Application ended. 
                Common.MainEnv.tracker.addAudit(CuteBase.Info.AUFGABEN_GENDE);

                // Runs once Application.Run has returned, before the settings write and the
                // detach.
                Common.ReleaseAppLock();

                if (Common.MainEnv.dbVert != null)
                {
                    All.PropertyDictionary.WriteSettingsDb(Common.MainEnv);
                }
                if (Common.settings.appAutoDetachDb && Common.MainEnv.dbVert != null)
                {
                    // The file to detach is named by the connection's database name plus ".mdf".
                    Platform.EnterpriseAdapter.DetachDatabase(Common.MainEnv.dbVert.Connection.Database + ".mdf");
                }
                Console.WriteLine("-- Programm ist beendet --");
                Common.FreeConsole();
            }
            catch (Exception exc)
            {
                string message = "Eine unabgefangene Ausnahme hat das Programm abgebrochen:\r\n";
                string alert = message +
                               "\r\n" +
                               exc.Message;

                try
                {
                    Common.MainEnv.log.Fatal("Program", "Main", exc, message);
                    alert = alert + "\r\nSiehe Log-Datei '" + Common.MainEnv.MainParam.LogFileName + "'";
                }
                catch
                {
                }
                MessageSwitch.Show(alert, STARTUPERROR,
                                 System.Windows.Forms.MessageBoxButtons.OK,
                                 System.Windows.Forms.MessageBoxIcon.Hand);
            }

        } 
    }
}
