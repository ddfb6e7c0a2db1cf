/*
 * Shared services of a run that engine code reaches through one interface: progress callback, main
 * parameters, log, tracker, database helper and stored properties; FibuEnvironment implements it
 * by delegating every member.
 */
using System.Windows.Forms;
using System.Data.SqlClient;

using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv.All;


namespace Torderel.Privomex.Custom.SapConv.Engine.Controller {
    public interface IAppEnvironment {

        ThreadAdapter.notifyChange progressCallback { get; set; }

        MainParameter MainParam { get; }

        ILog log { get; }

        string LogFileName { get; }

        All.ITracker tracker { get; }

        DbHelper dbVert { get; }

        bool StartGui { get; }

        void Update();

        void Update(MainParameter mainParam);
        string GetDbProperty(string propName);
        void SetDbProperty(string propName, string propValue);

    }
}
