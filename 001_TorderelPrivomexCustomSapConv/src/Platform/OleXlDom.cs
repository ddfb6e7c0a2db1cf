/*
 * Drives an Excel instance through COM from an XML script. perform walks every child element of
 * each commands element and dispatches it by name to create or open a workbook, save it, run a
 * macro, move the position, or write or clear a cell. The workbook and sheet fields hold the
 * target for later commands, so new or load must come first or cell and save commands throw. The
 * current row and column persist between commands: an omitted row or column attribute reuses the
 * last value, and move adds relative offsets to it.
 */
using System;
using System.Xml;
using Microsoft.Office.Interop.Excel;


namespace Torderel.Privomex.Custom.SapConv.Platform
{
    class OleXlDom : IOleExcelDom
    {
        /// <summary>
        /// Command element names, compared case-insensitively.
        /// </summary>
        private const string EXI_NEW        = "new";
        private const string EXI_LOAD       = "load";
        private const string EXI_SAVE       = "save";
        private const string EXI_MACRO      = "macro";
        private const string EXI_SETPOS     = "move";
        private const string EXI_SETVALUE   = "put";              

        /// <summary>
        /// Attribute names, which GetNamedItem matches case-sensitively, so "Row" is treated as
        /// missing.
        /// </summary>
        private const string EXA_FNAME      = "file";
        private const string EXA_ROW        = "row";
        private const string EXA_COL        = "column";
        private const string EXA_DOWN       = "down";
        private const string EXA_RIGHT      = "right";
        private const string EXA_TYPE       = "type";
        private const string EXA_NAME       = "name";

        /// <summary>
        /// One-based Excel coordinates shared by all cell commands; they start at 0 and are not
        /// reset by new or load, so the first cell command on a sheet must give both row and
        /// column.
        /// </summary>
        private int currCol;
        private int currRow;
        private bool mUseExcel9795Format;

        private Application     oXL;
        private _Workbook       oWB;
        private _Worksheet      oSheet;

        public OleXlDom()
            : this(true)
        { }

        /// <summary>
        /// Starts the Excel process at construction; UserControl false marks the instance as
        /// program-controlled, and the parameterless constructor makes it visible.
        /// </summary>
        public OleXlDom(bool visible)
        {
            oXL = new Application();

            oXL.UserControl = false;
            oXL.Visible = visible;
           
            oWB = null;
            oSheet = null;
        }
        #region IOleExcelDom Members

        public string GetExcelAppVersionInfo()
        {
            return oXL.Version;
        }

        /// <summary>
        /// After Quit the references are nulled, so no other member can be used on this instance
        /// afterwards.
        /// </summary>
        public void dispose()
        {
            oXL.Quit();
            oXL = null;
            oWB = null;
            oSheet = null;
        }

        public Boolean UseExcel9795Format
        {
            get { return mUseExcel9795Format; }
            set { mUseExcel9795Format = value; }
        }

        public void perform(XmlDocument xDocScript)
        {
            // Commands run in document order; the first failing command throws and the remaining
            // ones are skipped.
            XmlNodeList xnl = xDocScript.SelectNodes("//commands/*");
            foreach (XmlNode xn in xnl)
            {
                dispatchCommandNode(xn);
            }
        }

        private void dispatchCommandNode(XmlNode xn)
        {
            if (xn.NodeType != XmlNodeType.Element)
            {
                return;
            }

            XmlElement xe = (XmlElement)xn;

            try
            {
                // Element names that match none of the commands fall through and are silently
                // ignored.
                if (xe.Name.Equals(EXI_NEW, StringComparison.OrdinalIgnoreCase))
                {
                    newWorksheet();
                    return;
                }
                if (xe.Name.Equals(EXI_LOAD, StringComparison.OrdinalIgnoreCase))
                {
                    string fileName = GetAttStr(xe, EXA_FNAME);
                    loadWorksheet(fileName);
                    return;
                }
                if (xe.Name.Equals(EXI_SAVE, StringComparison.OrdinalIgnoreCase))
                {
                    string fileName = GetAttStr(xe, EXA_FNAME);
                    saveWorksheet(fileName);
                    return;
                }
                if (xe.Name.Equals(EXI_MACRO, StringComparison.OrdinalIgnoreCase))
                {
                    string macroname = GetAttStr(xe, EXA_NAME);
                    runMacro(macroname);
                    return;
                }
                if (xe.Name.Equals(EXI_SETPOS, StringComparison.OrdinalIgnoreCase))
                {
                    string rowStr = GetAttStr(xe, EXA_ROW);
                    string colStr = GetAttStr(xe, EXA_COL);
                    string downStr = GetAttStr(xe, EXA_DOWN);
                    string rightStr = GetAttStr(xe, EXA_RIGHT);
                    setCellPosition(rowStr, colStr, downStr, rightStr);
                    return;
                }
                if (xe.Name.Equals(EXI_SETVALUE, StringComparison.OrdinalIgnoreCase))
                {
                    string rowStr = GetAttStr(xe, EXA_ROW);
                    string colStr = GetAttStr(xe, EXA_COL);
                    // Only the exact values "int" and "decimal" convert the text; anything else,
                    // including a missing type, writes it as a string.
                    string typeDecl = GetAttStr(xe, EXA_TYPE);
                    if (typeDecl == null)
                        typeDecl = "string";

                    // InnerText joins all text inside the element; an empty body clears the cell
                    // instead of writing an empty string, e.g. <put row="2" column="3"/> clears
                    // C2.
                    string strVal = xe.InnerText;
                    if (strVal == null || strVal.Length == 0)
                    {
                        clearCellValue(rowStr, colStr);
                    }
                    else
                    {
                        setCellValue(rowStr, colStr, strVal, typeDecl);
                    }
                    return;
                }
            }
            catch
            {
                // Any failure, including parse and COM errors, becomes one exception carrying the
                // command's XML so the message shows which step failed; the original exception is
                // not attached.
                throw new Exception(String.Format("Excel Command fehlgeschlagen: {0}", xe.OuterXml));
            }
        }

        /// <summary>
        /// Returns null for a missing attribute; callers read null as "keep the current position"
        /// or "use the default".
        /// </summary>
        private string GetAttStr(XmlElement xe, string attName)
        {
            XmlNode na = xe.Attributes.GetNamedItem(attName);
            if (na == null)
                return null;
            else
                return na.Value;
        }

        public void setCellPosition(string rowStr, string colStr, string downStr, string rightStr)
        {
            if (oWB == null)
            {
                throw (new Exception("No workbook loaded"));
            }

            // A row or column that does not parse as an integer is ignored and the previous value
            // stays, e.g. row="x".
            try
            {
                if (rowStr != null)
                    currRow = int.Parse(rowStr);
            }
            catch {}

            try
            {
                if (colStr != null)
                    currCol = int.Parse(colStr);
            }
            catch {}

            int down = 0;
            try
            {
                down = (downStr == null) ? 0 : int.Parse(downStr);
            }
            catch { }

            int right = 0;
            try
            {
                right = (rightStr == null) ? 0 : int.Parse(rightStr);
            }
            catch { }

            // Offsets apply after any absolute row or column, e.g. current (5,2) with <move
            // down="1" right="2"/> selects row 6, column 4 (D6), and row="10" down="1" selects row
            // 11. Writes use currRow and currCol directly, not the selection.
            currRow += down;
            currCol += right;

            Range r = (Range)oSheet.Cells[currRow, currCol];
            r.Select();
        }

        public void clearCellValue(string rowStr, string colStr)
        {
            if (oWB == null)
            {
                throw (new Exception("No workbook loaded"));
            }

            try
            {
                if (rowStr != null)
                    currRow = int.Parse(rowStr);
            }
            catch { }

            try
            {
                if (colStr != null)
                    currCol = int.Parse(colStr);
            }
            catch { }

            // ClearContents removes values and formulas but keeps the cell formatting.
            Range r = (Range)oSheet.Cells[currRow, currCol];
            r.ClearContents();
        }

        public void setCellValue(string rowStr, string colStr, string value, string typDecl)
        {
            if (oWB == null)
            {
                throw (new Exception("No workbook loaded"));
            }

            try
            {
                if (rowStr != null)
                    currRow = int.Parse(rowStr);
            }
            catch {}

            try
            {
                if (colStr != null)
                    currCol = int.Parse(colStr);
            }
            catch {}

            // A value that does not parse falls back to text, e.g. "42" becomes the number 42 but
            // "4x" is stored as the text "4x".
            if (typDecl == "int")    
            {
                int intValue = 0;
                if (int.TryParse(value, out intValue))
                    oSheet.Cells[currRow, currCol] = intValue;
                else
                    oSheet.Cells[currRow, currCol] = value;
            }
            else if (typDecl == "decimal")    
            {
                decimal decimalValue = 0;
                // TryParse uses the current thread culture, so which decimal separator is accepted
                // depends on the machine's regional settings.
                if (decimal.TryParse(value, out decimalValue))
                    oSheet.Cells[currRow, currCol] = decimalValue;
                else
                    oSheet.Cells[currRow, currCol] = value;
            }
            else
                oSheet.Cells[currRow, currCol] = value;
        }

        public void runMacro(string macroname)
        {
            oXL.Run(macroname);
        }

        public void saveWorksheet(string fileName)
        {
            if (oWB == null)
            {
                throw (new Exception("No workbook loaded"));
            }

            // Without a file attribute the workbook is saved under its current name; with one,
            // SaveAs claims exclusive access and writes the 97-95 format only when
            // UseExcel9795Format is set, otherwise Excel's default.
            if (fileName == null)
                oWB.Save();
            else
            {
                if (mUseExcel9795Format)
                    oWB.SaveAs(fileName,
                        XlFileFormat.xlExcel9795,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        XlSaveAsAccessMode.xlExclusive,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value);
                else
                    oWB.SaveAs(fileName,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        XlSaveAsAccessMode.xlExclusive,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value);
            }
        }

        public void loadWorksheet(string fileName)
        {
            // Opens the file read-write; the result is taken from ActiveWorkbook afterwards, so
            // the opened workbook becomes the target of all later commands.
            oXL.Workbooks._Open(fileName,
                2, false, 1,
                System.Reflection.Missing.Value,
                System.Reflection.Missing.Value,
                System.Reflection.Missing.Value,
                System.Reflection.Missing.Value,
                System.Reflection.Missing.Value,
                System.Reflection.Missing.Value,
                System.Reflection.Missing.Value,
                System.Reflection.Missing.Value,
                System.Reflection.Missing.Value);
            oWB = (_Workbook)oXL.ActiveWorkbook;
            oSheet = (_Worksheet)oWB.ActiveSheet;
        }

        public void newWorksheet()
        {
            // The new workbook's active sheet becomes the target, while the cell position from
            // earlier commands carries over.
            oWB = oXL.Workbooks.Add(System.Reflection.Missing.Value);
            oSheet = (_Worksheet)oWB.ActiveSheet;
        }
        /// <summary>
        /// Fenster eines Excel
        /// </summary>
        /// <param name="mode">0- minimized, 1- normal, 2- maximized</param>
        public void setExcelWindow(int mode)
        {
            // Modes outside 0 to 2 return without changing the window state.
            XlWindowState mde = XlWindowState.xlNormal;
            switch (mode)
            {
                case 0: mde = XlWindowState.xlMinimized;
                    break;
                case 1: mde = XlWindowState.xlNormal;
                    break;
                case 2: mde = XlWindowState.xlMaximized;
                    break;
                default: return;
            }
            oXL.WindowState = mde;
        }

        #endregion
    }
}
