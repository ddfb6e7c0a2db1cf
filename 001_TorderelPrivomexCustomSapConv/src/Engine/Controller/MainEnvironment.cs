/*
 * Holds one run's shared services: a MainParameter, the log with its file writer, the DbHelper for
 * the converter database and the Tracker built on that helper. The constructor and Update rebuild
 * the logger first and the database objects second, because DbHelper and Tracker are both handed
 * the current log. The Update overloads that take a MainParameter swap the settings in before
 * rebuilding. GetDbProperty and SetDbProperty read and upsert rows of u_sdl_property through
 * dbVert, so they need a non-empty ConverterDbFileName to have been applied first.
 */
using System.Data.SqlClient;
using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.SapConv.Platform;
using static Torderel.Privomex.Custom.CuteBase.ThreadAdapter;

namespace Torderel.Privomex.Custom.SapConv.Engine.Controller
{
    public class MainEnvironment : IAppEnvironment
    {
        /// <summary>
        /// Returns this instance, so callers typed against IAppEnvironment reach the same object.
        /// </summary>
        public IAppEnvironment AppEnvironment
        {
            get { return this; }
        }

        public notifyChange progressCallback { get; set; }

        private MainParameter _mainParam = null;

        /// <summary>
        /// Created lazily, so a null passed to the constructor or to Update leaves an all-default
        /// MainParameter instead of failing on access.
        /// </summary>
        public MainParameter MainParam
        {
            get
            {
                if (_mainParam == null)
                {
                    _mainParam = new MainParameter();
                }
                return _mainParam;
            }
        }

        private ILog _log = null;

        public ILog log
        {
            get { return _log; }
        }

        /// <summary>
        /// Returns "sapdatcv_log.log" until UpdateLogger attaches a writer, and the path from
        /// MainParameter.LogFileName after that.
        /// </summary>
        public string LogFileName
        {
            get { return _logFileFullName; }
        }


        private ITracker _tracker = null;

        public ITracker tracker
        {
            get { return _tracker; }
        }

        private DbHelper _dbVert = null;

        public DbHelper dbVert
        {
            get { return _dbVert; }
        }

        private bool _startGui = true;

        public bool StartGui
        {
            get { return _startGui; }
            set { _startGui = value; }
        }

        private LogWriter _logWriter;

        private string _logFileFullName = "sapdatcv_log.log";


        public MainEnvironment(MainParameter mp)
        {
            _mainParam = mp;

            Update();
        }

        /// <summary>
        /// Rebuilds only the file listener from MainParam; the ILog object is created once and
        /// kept, so anything already holding log keeps working.
        /// </summary>
        public void UpdateLogger()
        {
            MainParameter mainParam = MainParam;

            if (_log != null)
            {
                // The old writer is detached before it is disposed, so the log never writes to a
                // disposed listener.
                if (_logWriter != null)
                {
                    _log.RemoveListener(_logWriter);
                    _logWriter.Dispose();
                }
            }
            else
            {
                // create new logger
                _log = new LogBase();
            }

            // Maps the level name to a severity code; MainParameter supplies "WARNING" if the
            // level was never set.
            _log.MinSeverity = LogBase.getSeverityCode(mainParam.AppLogLevel);
                //LogLevel => Severity

            // add new listeners
            if (!string.IsNullOrEmpty(mainParam.LogFileName))
            {
                // LogFileName is empty only when both directory and file are empty or null; with
                // the defaults it yields D:\sapdatev.log.
                _logWriter = new LogWriter(mainParam.LogFileName);
                _logFileFullName = mainParam.LogFileName;
                _log.AddListener(_logWriter);
            }
        }



        public void UpdateDbConnections()
        {
            MainParameter mainParam = MainParam;

            // Without a converter database name nothing changes: dbVert and tracker keep their
            // previous objects, or stay null on the first call.
            if (!string.IsNullOrEmpty(mainParam.ConverterDbFileName))
            {
                if (_dbVert != null)
                {
                    _dbVert.Dispose();
                }

                SqlConnection conn = EnterpriseAdapter.GetConnection(
                    mainParam.ConverterDbFileName);
                // Each new helper gets the current log and the session setting from DBConsts; a
                // new Tracker follows because the old one holds the disposed helper.
                _dbVert = new DbHelper(conn, _log, DBConsts.DB_SESSION_PARAM_INIT);
                _tracker = new Tracker(_dbVert, _log);
            }
        }

        /// <summary>
        /// Order matters: the logger must exist before UpdateDbConnections hands _log to DbHelper
        /// and Tracker.
        /// </summary>
        public void Update()
        {
            UpdateLogger();
            UpdateDbConnections();
        }

        /// <summary>
        /// Update logger and db connection
        /// </summary>
        /// <param name="mainParam"></param>
        public void Update(MainParameter mainParam)
        {
            _mainParam = mainParam;
            Update();
        }

        public void UpdateLogger(MainParameter mainParam)
        {
            _mainParam = mainParam;
            UpdateLogger();
        }

        public void UpdateDbConnections(MainParameter mainParam)
        {
            _mainParam = mainParam;
            UpdateDbConnections();
        }

        /// <summary>
        /// Returns null both when no row has this name and when its value is NULL, since
        /// ExecuteScalar then gives null or DBNull and the as-cast turns both into null; a null
        /// name is looked up as an empty string.
        /// </summary>
        public string GetDbProperty(string propName)
        {
            using (SqlCommand cmd = new SqlCommand(
                "select prop_value from u_sdl_property where prop_name=@PROP_NAME", _dbVert.Connection))
            {
                cmd.Parameters.AddWithValue("@PROP_NAME", propName ?? "");
                return cmd.ExecuteScalar() as string;
            }
        }

        /// <summary>
        /// Works as an upsert: an update runs first and, only if it changed no row, an insert
        /// follows. Example: setting "fibuSapCommitCode" to "10" on a fresh table updates 0 rows
        /// and inserts one; the next call updates 1 row and returns.
        /// </summary>
        public void SetDbProperty(string propName, string propValue)
        {
            SqlCommand cmd = null;
            if ( propValue != null )
            {
                cmd = new SqlCommand(
                    " update u_sdl_property " +
                    " set " +
                    " prop_value = @PROP_VALUE " +
                    " where prop_name=@PROP_NAME ", _dbVert.Connection);
                cmd.Parameters.AddWithValue("@PROP_NAME", propName);
                cmd.Parameters.AddWithValue("@PROP_VALUE", propValue);
            }
            else
            {
                // A null value is written as a NULL literal, because ADO.NET does not send a
                // parameter whose Value is a C# null.
                cmd = new SqlCommand(
                    " update u_sdl_property " +
                    " set " +
                    " prop_value = null " +
                    " where prop_name=@PROP_NAME ", _dbVert.Connection);
                cmd.Parameters.AddWithValue("@PROP_NAME", propName);
            }
            int rc = cmd.ExecuteNonQuery();
            cmd.Dispose();

            // Any positive count means the name existed already; every row with that name was
            // updated.
            if (rc > 0)
            {
                return; 
            }

            if ( propValue != null )
            {
                cmd = new SqlCommand(
                    " insert into u_sdl_property " +
                    " (prop_name, prop_value) " +
                    " values " +
                    " (@PROP_NAME, @PROP_VALUE)", _dbVert.Connection);
                cmd.Parameters.AddWithValue("@PROP_NAME", propName);
                cmd.Parameters.AddWithValue("@PROP_VALUE", propValue);
            }
            else
            {
                cmd = new SqlCommand(
                    " insert into u_sdl_property " +
                    " (prop_name, prop_value) " +
                    " values " +
                    " (@PROP_NAME, null)", _dbVert.Connection);
                cmd.Parameters.AddWithValue("@PROP_NAME", propName);
            }
            rc = cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
    }
}
