/*
 * Base for processing steps. It takes the logger, tracker and database helper from an application
 * environment; the second constructor also keeps a finance environment and copies Berater and
 * Mandant from its Parameter. progmark reports each step to the log, an optional progress callback
 * and the tracker in one call.
 */
using System;
using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.SapConv.Engine.Controller;
using Torderel.Privomex.Custom.SapConv.Engine.Finance;

namespace Torderel.Privomex.Custom.SapConv.Engine
{
    public class EngineBase
    {
        #region Member Variables

        protected ITracker _trk;
        protected ILog _log;
        protected DbHelper _dbVert;

        protected int _bnr;
        /// <summary>
        /// Die Berater- Kennung
        /// </summary>
        public int Berater
        {
            get { return _bnr; }
            set { _bnr = value; }
        }
        
        protected int _mnr;
        /// <summary>
        /// Die Mandantennummer
        /// </summary>
        public int Mandant
        {
            get { return _mnr; }
            set { _mnr = value; }
        }
    

        protected IAppEnvironment _mainEnvironment = null;
        protected FibuEnvironment _fibuEnv = null;

        #endregion

        #region Construction

        /// <summary>
        /// Dereferences the environment at once, so it must not be null.
        /// </summary>
        protected EngineBase(IAppEnvironment me)
        {
            _mainEnvironment = me;
            this._dbVert = _mainEnvironment.dbVert;
            this._log = _mainEnvironment.log;
            this._trk = _mainEnvironment.tracker;
        }

        /// <summary>
        /// Chains to the first constructor with fe.AppEnvironment so the shared services are set
        /// before the finance values are copied.
        /// </summary>
        protected EngineBase(FibuEnvironment fe)
            : this(fe.AppEnvironment)
        {
            _fibuEnv = fe;
            _bnr = fe.Parameter.Berater;
            _mnr = fe.Parameter.Mandant;
        }

        #endregion

        #region Protected Functions

        protected void progmark(string msg) 
        { 
            progmark(msg, null); 
        }

        protected void progmark(out string workstep, string msg)
        {
            progmark(out workstep, msg, null);
        }

        protected void progmark(out string workstep, string msg, string hint)
        {
            // e.g. msg "Load", hint "file" gives "Load(file)"; only a null hint is left out, while
            // an empty hint gives "Load()".
            workstep = msg + (hint == null ? "" : "(" + hint + ")");
            progmark(msg, hint);
        }

        /// <summary>
        /// Reports to three sinks in order: the log, the progress callback with the raw msg and
        /// hint, then the tracker with combined text, e.g. "Load" and "file" give "Load: file", and
        /// an empty msg gives the hint alone.
        /// </summary>
        protected void progmark(string msg, string hint)
        {
            _log.Info(this, msg, null, hint);

            if (_mainEnvironment.progressCallback != null)
                _mainEnvironment.progressCallback(this, msg, hint);

            if (String.IsNullOrEmpty(msg))
                msg = hint;
            else
                msg += String.IsNullOrEmpty(hint) ? "" : ": " + hint;
            _trk.addTrack(Facility.FACILITY_RUN, Severity.SEVERITY_INFO, msg);
        }

        #endregion
    }
}
