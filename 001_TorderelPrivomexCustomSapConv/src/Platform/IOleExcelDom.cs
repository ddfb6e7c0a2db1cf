namespace Torderel.Privomex.Custom.SapConv.Platform
{
    /// <summary>
    /// Excel automation as the export uses it: the version, the file format flag, running a command
    /// script, the window state and the release of the application.
    /// </summary>
    public interface IOleExcelDom
    {
        bool UseExcel9795Format { get; set; }

        void perform(System.Xml.XmlDocument xCmdDoc);

        void setExcelWindow(int mode);

        string GetExcelAppVersionInfo();

        void dispose();
    }
}
