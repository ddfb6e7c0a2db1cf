namespace Torderel.Privomex.Custom.SapConv.Engine.Controller {
    /// <summary>
    /// Parameters of a run that take the session number StartSession draws.
    /// </summary>
    public interface ISessionParameter {
        void setSession(string sessionNummer);
    }
}
