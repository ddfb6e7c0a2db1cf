namespace Torderel.Privomex.Custom.SapConv
{
    /// <summary>
    /// The program's configuration profile, set in place of the framework's default one.
    /// </summary>
    internal class AppConfigProfile : Torderel.Framework.ConfigurationModel.ConfigurationProfile
    {
    }
}
