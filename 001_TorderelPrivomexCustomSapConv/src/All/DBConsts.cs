/*
 * Session setting that MainEnvironment passes to every DbHelper; SET DATEFORMAT DMY makes SQL
 * Server read date strings day first.
 */
namespace Torderel.Privomex.Custom.SapConv.All
{
    internal class DBConsts
    {
        //enter session configuration to translate my numbers
        public const string DB_SESSION_PARAM_INIT = "SET DATEFORMAT DMY\r\n";
    }
}
