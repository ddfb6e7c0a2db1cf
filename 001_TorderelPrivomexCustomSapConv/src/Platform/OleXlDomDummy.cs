/*
 * Implements the same Excel interface with no effects: scripts and window changes are ignored, the
 * version is empty, and only the format flag keeps its value.
 */
using System.Xml;
using Microsoft.Office.Interop.Excel;


namespace Torderel.Privomex.Custom.SapConv.Platform
{
    class OleXlDomDummy : IOleExcelDom
    {
        #region IOleExcelDom Members

        public bool UseExcel9795Format
        {
            get;
            set;
        }

        public void perform(System.Xml.XmlDocument xCmdDoc)
        { }

        public void setExcelWindow(int mode) { }

        public string GetExcelAppVersionInfo()
        {
            return "";
        }

        public void dispose()
        {}
        #endregion
    }
}
