/*
 * Holds the state of one finance conversion run: a lazily created FibuParameter plus public
 * counter and sum fields, while every other IAppEnvironment member is passed straight through to
 * the MainEnvironment given to the constructor. CommandProcessor builds one per conversion, fills
 * its parameters from settings and hands it to the import reader and to FibuSapWriter. Logging,
 * tracking, progress and the database connection are therefore those of the main environment.
 */
using Torderel.Privomex.Custom.SapConv.Engine.Controller;
using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.CuteBase;

namespace Torderel.Privomex.Custom.SapConv.Engine.Finance {
    /// <summary>
    ///  Umgebung des Finbuch-Imports
    /// </summary>
    public class FibuEnvironment : IAppEnvironment {

        private FibuParameter _parameter;
        /// <summary>
        /// Parameter-Objekt anlegen, falls noch nicht vorhanden.
        /// </summary>
        public FibuParameter Parameter {
            get {
                // Created on first read and kept afterwards, so every holder of this environment
                // sees and changes the same parameter object.
                if (_parameter == null) {
                    _parameter = new FibuParameter();
                }
                return _parameter;
            }
        }

        /// <summary>
        /// Public fields with no logic of their own; they start at zero in each new environment and
        /// nothing in this class resets them.
        /// </summary>
        public int CountLinesSrcGelesen;
        public int CountRecordsConverted;
        public int CountRecordsCreated;
        public decimal ckSumsSoll;
        public decimal ckSumsHabn;
        public decimal ckSamtDebt;
        public decimal ckSamtCred;

        private IAppEnvironment _appEnvironment;

        public FibuEnvironment(MainEnvironment me) {
            // Kept as the interface, so setting progressCallback here writes through and changes
            // the callback of the main environment as well.
            _appEnvironment = me;
        }

        public IAppEnvironment AppEnvironment {
            get { return _appEnvironment; }
        }
        public ThreadAdapter.notifyChange progressCallback {
            get { return _appEnvironment.progressCallback; }
            set { _appEnvironment.progressCallback = value; }
        }
        public MainParameter MainParam {
            get { return _appEnvironment.MainParam; }
        }

        public CuteBase.ILog log {
            get { return _appEnvironment.log; }
        }

        public string LogFileName {
            get { return _appEnvironment.LogFileName; }
        }

        public All.ITracker tracker {
            get { return _appEnvironment.tracker; }
        }

        public DbHelper dbVert {
            get { return _appEnvironment.dbVert; }
        }

        public bool StartGui {
            get { return _appEnvironment.StartGui; }
        }

        /// <summary>
        /// Both Update overloads are delegated unchanged; this class adds nothing to the refresh.
        /// </summary>
        public void Update() {
            _appEnvironment.Update();
        }

        public void Update(MainParameter mainParam) {
            _appEnvironment.Update(mainParam);
        }
        public string GetDbProperty(string propName) {
            return _appEnvironment.GetDbProperty(propName);
        }
        public void SetDbProperty(string propName, string propValue) {
            _appEnvironment.SetDbProperty(propName, propValue);
        }
    }
}
