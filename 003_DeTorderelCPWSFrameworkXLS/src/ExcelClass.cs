/*
 * Starts and holds one Excel application over COM interop, then opens, creates, saves and closes
 * its workbooks, edits their worksheets and writes data into them. The constructor has to succeed
 * before anything else, because every method reaches Excel through the shared _myExcel field or
 * through workbook and sheet objects obtained from it. Open and create calls hand live Workbook
 * objects to the caller, who passes them back into the save, close and sheet methods.
 * CloseWorkbook releases the workbook it closes, so that object must not be used afterwards.
 * Failures that prevent getting an object throw XLSException, while operations that change
 * something log the error and return a Result with success and message. Almost every call
 * activates the workbook or sheet it touches, so Excel's active sheet follows the last call.
 */
using Microsoft.Office.Interop.Excel;
using De.Torderel.CPWS.Framework.Utils;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;
using System.Reflection;
using System.Globalization;
using System.Threading;

namespace De.Torderel.CPWS.Framework.XLS
{
    public partial class ExcelClass : IDisposable
    {
        /// <summary>
        /// True once the Excel application object has been created, and set back to false when
        /// starting it fails.
        /// </summary>
        private bool _bInitialized;
        /// <summary>
        /// The single Excel process this instance drives; every method goes through it, and Dispose
        /// releases it.
        /// </summary>
        private Excel.Application _myExcel;
        /// <summary>
        /// Culture last assigned through ExcelCulture; it matches the thread culture as of that
        /// assignment.
        /// </summary>
        private CultureInfo _excelCulture;

        #region methods

        public CultureInfo ExcelCulture
        {
            get { return _excelCulture; }
            // Setting the culture also switches the calling thread's CurrentCulture, so later
            // number and date formatting on this thread follows it, including the ToString calls
            // in the single-row InsertData.
            set { _excelCulture = value; Thread.CurrentThread.CurrentCulture = value; }
        }

        /// <summary>
        /// Launches a new Excel process, hidden unless bVisible is true, and records the thread's
        /// current culture as ExcelCulture.
        /// </summary>
        public ExcelClass(bool bVisible = false)
        {
            if (!_bInitialized)
            {
                try
                {
                    // Creating Application starts Excel through COM; if Excel isn't installed or
                    // can't be reached this throws, and the catch below turns the error into a
                    // logged XLSException.
                    _myExcel = new Excel.Application() { Visible = bVisible };
                    _bInitialized = true;
                    // Assigning the current culture back through the property leaves the thread
                    // unchanged but stores it in _excelCulture.
                    ExcelCulture = Thread.CurrentThread.CurrentCulture;
                    LoggingService.Log(LogLevelEnum.DEBUG, "Excel has been started.");
                }
                catch (Exception myEx)
                {
                    _bInitialized = false;
                    LoggingService.Log(LogLevelEnum.FAULT, "EXCEL could not be started. Check that your office installation and project references are correct." + myEx.Message);
                    throw new XLSException("EXCEL could not be started. Check that your office installation and project references are correct." + myEx.Message);
                }
            }
        }

        /// <summary>
        /// Public disposal entry; passing true makes the protected overload release the Excel
        /// reference.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases _myExcel only when bDispose is true; with false it does nothing. Releasing the
        /// COM reference does not quit Excel, because quitting happens only in CloseExcel.
        /// </summary>
        protected virtual void Dispose(bool bDispose)
        {
            if (bDispose)
            {
                ReleaseObject(_myExcel);
                LoggingService.Log(LogLevelEnum.DEBUG, "Excel closed properly.");
            }
        }

        /// <summary>
        /// Decrements the runtime wrapper's reference count on a COM object through
        /// Marshal.ReleaseComObject. A null or non-COM argument makes that call throw; such errors
        /// are logged and swallowed, so this method never throws to its caller.
        /// </summary>
        public void ReleaseObject(object obj)
        {
            try
            {
                Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception ex)
            {
                obj = null;
                LoggingService.Log(LogLevelEnum.ERROR, GetType().Name + " ReleaseObject: " + ex.Message);
            }
            finally
            {
                // Runs after every release, successful or not, so each call forces a full garbage
                // collection.
                GC.Collect();
            }
        }
        /// <summary>
        /// Closes the former initialized Excel <see cref="Excel.Application"/>.
        /// </summary>
        public void CloseExcel()
        {
            // Tells Excel to quit but leaves _myExcel unreleased; Dispose still has to release the
            // COM reference.
            _myExcel.Quit();
        }

        /// <summary>
        /// Opens an existing file for editing (ReadOnly passed as false) and makes it the active
        /// workbook. A missing file is only logged and gives null, so callers must check the
        /// result; an error raised by Excel while opening throws XLSException instead.
        /// </summary>
        public Excel.Workbook OpenWorkbook(string strFilePath)
        {
            Excel.Workbook myWB = null;
            FileInfo excelFile = new FileInfo(strFilePath);
            // FileInfo.Exists is also false when the path names a directory, so that case ends in
            // the same logged null return.
            if (excelFile.Exists)
            {
                try
                {
                    // Only the file name and the ReadOnly flag (third argument) are set;
                    // Missing.Value leaves every other optional Open parameter at Excel's default.
                    myWB = _myExcel.Application.Workbooks.Open(strFilePath, Missing.Value, false, Missing.Value, Missing.Value,
                        Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                        Missing.Value, Missing.Value, Missing.Value);

                    myWB.Activate();
                }
                catch (Exception ex)
                {
                    // myWB is non-null here only when Open succeeded and Activate then failed.
                    ReleaseObject(myWB);
                    LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " OpenWorkbook: " + ex.Message);
                    throw new XLSException("OpenWorkbook: Error while opening existing file. " + ex.Message);
                }
            }
            else
                LoggingService.Log(LogLevelEnum.ERROR, GetType().Name + " OpenWorkbook: File does not exist!");

            // Null here means the file did not exist.
            return myWB;
        }

        /// <summary>
        /// Follows the same flow as the overload above, but passes strPassword as Excel's open
        /// password (fifth Open argument) and lets the caller choose read-only mode. A wrong
        /// password shows up as an Excel error and therefore as XLSException.
        /// </summary>
        public Excel.Workbook OpenWorkbook(string strFilePath, string strPassword, bool bReadOnly)
        {
            Excel.Workbook myWB = null;
            FileInfo excelFile = new FileInfo(strFilePath);
            if (excelFile.Exists)
            {
                try
                {
                    myWB = _myExcel.Application.Workbooks.Open(strFilePath, Missing.Value, bReadOnly, Missing.Value,
                        strPassword, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value,
                        Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    myWB.Activate();
                }
                catch (Exception ex)
                {
                    ReleaseObject(myWB);
                    LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " OpenWorkbook: " + ex.Message);
                    throw new XLSException("OpenWorkbook: Error while opening existing file. " + ex.Message);
                }
            }
            else
                LoggingService.Log(LogLevelEnum.ERROR, GetType().Name + " OpenWorkbook: File does not exist!");

            return myWB;
        }

        /// <summary>
        /// Creates a workbook. By default it's opened parallel to the EXCEL.
        /// </summary>
        /// <param name="strPath">Destination <see cref="System.IO.Path"/> for the new workbook.</param>
        /// <param name="strFileName">Filename for the new workbook as <see cref="string"/>.</param>
        /// <returns>Erzeugtes Arbeitsblatt. Im Erfolgsfall ist myWB != null.</returns>
        public Excel.Workbook CreateWorkbook(string strPath, string strFileName)
        {
            // Every failure path throws, so a null return can only mean the target file already
            // existed; in that case nothing is created and nothing is logged.
            Result oRes;
            Excel.Workbook myWB = null;
            // Path.Combine("reports", "q1.xlsx") gives "reports\q1.xlsx"; GetFullPath below
            // resolves a relative strPath against the process's current directory.
            string strCompletePath = Path.Combine(strPath, strFileName);
            var myFile = new FileInfo(strCompletePath);
            new DirectoryInfo(Path.GetFullPath(strPath));

            if (!myFile.Exists)
            {
                // The directory is made sure to exist before Excel is involved, so a path that
                // can't be created fails without leaving a blank workbook in Excel.
                oRes = FileIO.EnsureDirectoryExists(Path.GetFullPath(strPath));

                if (!oRes.OpSucceeded)
                    throw new XLSException("CreateWorkbook: Directory does not exist and could not be created. " + oRes.ErrMsg);

                try
                {
                    // Adds a blank workbook from Excel's default template.
                    myWB = _myExcel.Application.Workbooks.Add(Missing.Value);

                    // Saving straight away ties the new workbook to the requested file name, so
                    // later SaveWorkbook calls write to that file.
                    oRes = SaveWorkbookAs(myWB, strPath, strFileName);
                    if (!oRes.OpSucceeded)
                    {
                        // When the first save fails, the unsaved workbook is closed so it doesn't
                        // stay open in Excel; the XLSException thrown next is caught below and
                        // rethrown with the CreateWorkbook prefix.
                        myWB.Close(SaveChanges : false, Filename : false);
                        ReleaseObject(myWB);
                        throw new XLSException("Newly created workbook could not be saved. " + oRes.ErrMsg);
                    }
                    myWB.Activate();
                }
                catch (Exception ex)
                {
                    ReleaseObject(myWB);
                    LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " CreateWorkbook: " + ex.Message);
                    throw new XLSException ("CreateWorkbook: " + ex.Message);
                }
            }
            return myWB;
        }

        /// <summary>
        /// Saves to the workbook's current file. Failures are logged and returned in the Result
        /// rather than thrown.
        /// </summary>
        public Result SaveWorkbook(Excel.Workbook myWB)
        {
            // Result starts as failure with an empty message; only a completed Save turns it into
            // success.
            Result oRes = new Result(false, String.Empty);
            try
            {
                myWB.Save();
                oRes.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                oRes.ErrMsg = "SaveWorkbook: Workbook has not been saved. " + ex.Message;
                oRes.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " SaveWorkbook: " + ex.Message);
            }
            return oRes;
        }

        /// <summary>
        /// Saves under the combined path and leaves the file format to Excel (Missing.Value). The
        /// workbook stays open and afterwards refers to the new file.
        /// </summary>
        public Result SaveWorkbookAs(Excel.Workbook myWB, string strPath, string strFileName)
        {
            Result oRes = new Result(false, String.Empty);
            string strCompletePath = Path.Combine(strPath, strFileName);

            try
            {
                // Positionally, the two false values turn off ReadOnlyRecommended and
                // CreateBackup, and xlNoChange keeps the workbook's current access mode.
                myWB.SaveAs(strCompletePath, Missing.Value, Missing.Value, Missing.Value, false, false, XlSaveAsAccessMode.xlNoChange,
                    Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                oRes.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                oRes.ErrMsg = "SaveWorkbookAs: Workbook could not be saved. " + ex.Message;
                oRes.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " SaveWorkbookAs: " + ex.Message);
            }
            return oRes;
        }

        /// <summary>
        /// Saves a workbook to a specified destination.
        /// </summary>
        /// <param name="myWB">Worksheet to be saved as.</param>
        /// <param name="strPath">Destination <see cref="Path"/> where to save the new file.</param>
        /// <param name="strFileName">Filename for the new file.</param>
        /// <param name="xlFormat">Filetype which will be saved as. For .xlsx within 64bit XlFileFormat.xlOpenXMLWorkbook is
        /// recommended. Microsoft recommend installing a specific file converter for .xlsx, there is not a native save as type for .xlsx.</param>
        /// <returns>If op was succesful.</returns>
        public Result SaveWorkbookAs(Excel.Workbook myWB, string strPath, string strFileName, XlFileFormat xlFormat)
        {
            Result oRes = new Result(false, String.Empty);
            string strCompletePath = Path.Combine(strPath, strFileName);

            try
            {
                // Same call as the overload above except that FileFormat is fixed, for example
                // XlFileFormat.xlOpenXMLWorkbook for a .xlsx name; strFileName's extension is not
                // compared with xlFormat.
                myWB.SaveAs(strCompletePath, xlFormat, Missing.Value, Missing.Value, false, false,
                    XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                oRes.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                oRes.ErrMsg = "SaveWorkbookAs: Workbook could not be saved. " + ex.Message;
                oRes.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " SaveWorkbookAs: " + ex.Message);
            }
            return oRes;
        }

        /// <summary>
        /// Closes the workbook and saves it first when bSaveBeforeClosing is true. The finally
        /// block releases myWB even when closing failed, so the caller's reference is unusable
        /// after this call in every case.
        /// </summary>
        public Result CloseWorkbook(Excel.Workbook myWB, bool bSaveBeforeClosing)
        {
            Result oRes = new Result(false, string.Empty);
            try
            {
                if(bSaveBeforeClosing)
                    myWB.Close(SaveChanges: true, Filename: false);
                else
                    myWB.Close(SaveChanges: false, Filename: false);

                oRes.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                oRes.ErrMsg = "CloseWorkbook: Workbook could not be closed properly. " + ex.Message;
                oRes.OpSucceeded = false;
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " CloseWorkbook: " + ex.Message);
            }
            finally
            {
                ReleaseObject(myWB);
            }

            return oRes;
        }

        /// <summary>
        /// Returns the first sheet whose name equals strWSName, activated, or null when no sheet
        /// matches. The comparison is an exact ordinal string match, so "sheet1" does not find a
        /// sheet named "Sheet1".
        /// </summary>
        public Excel.Worksheet GetWorksheet(Excel.Workbook myWB, string strWSName)
        {
            Excel.Worksheet myWS = null;
            try
            {
                foreach (Excel.Worksheet wsCurrent in myWB.Worksheets)
                    if (wsCurrent.Name == strWSName)
                    {
                        myWS = wsCurrent;
                        myWS.Activate();
                        break;
                    }
            }
            catch (Exception ex)
            {
                // myWS is non-null here only when the matching sheet was found and its Activate
                // call threw.
                ReleaseObject(myWS);
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " GetWorksheet: " + ex.Message);
                throw new XLSException("GetWorksheet: Error while searching for worksheet by name. " + ex.Message);
            }
            return myWS;
        }

        /// <summary>
        /// With no Before or After argument, Worksheets.Add inserts the sheet in front of the
        /// active sheet with an automatic name; the new sheet is then activated.
        /// </summary>
        public Excel.Worksheet CreateWorksheet(Excel.Workbook myWB)
        {
            Excel.Worksheet myWS = null;
            try
            {
                myWS = (Excel.Worksheet)myWB.Worksheets.Add(Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                myWS.Activate();
            }
            catch (Exception ex)
            {
                ReleaseObject(myWS);
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " CreateWorksheet: " + ex.Message);
                throw new XLSException("CreateWorksheet: Error while trying to add a worksheet. " + ex.Message);
            }
            return myWS;
        }
        /// <summary>
        /// Adds the sheet through the overload above and then renames it. Excel rejects a name that
        /// is already in use or not allowed as a sheet name, and that error is rethrown as
        /// XLSException.
        /// </summary>
        public Excel.Worksheet CreateWorksheet(Excel.Workbook myWB, string strNameWS)
        {
            Excel.Worksheet myWS = null;
            try
            {
                myWS = CreateWorksheet(myWB);
                myWS.Name = strNameWS;
                myWS.Activate();
            }
            catch (Exception ex)
            {
                ReleaseObject(myWS);
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " CreateWorksheet: " + ex.Message);
                throw new XLSException("CreateWorksheet: Error while trying to add a worksheet and rename it. " + ex.Message);
            }
            return myWS;
        }
        public Excel.Worksheet CreateWorksheet(Excel.Workbook myWB, string strNameWS, Excel.Worksheet wsReference, bool bBeforeWSReference)
        {
            Excel.Worksheet myWS = null;
            try
            {
                // Worksheets.Add takes Before as its first argument and After as its second, so
                // each branch fills exactly one of them with wsReference: true places the new
                // sheet directly in front of it, false directly behind it.
                if(bBeforeWSReference)
                    myWS = (Excel.Worksheet)myWB.Worksheets.Add(wsReference, Missing.Value, Missing.Value, Missing.Value);
                else
                    myWS = (Excel.Worksheet)myWB.Worksheets.Add(Missing.Value, wsReference, Missing.Value, Missing.Value);
    
                myWS.Name = strNameWS;
                myWS.Activate();
            }
            catch (Exception ex)
            {
                ReleaseObject(myWS);
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " CreateWorksheet: " + ex.Message);
                throw new XLSException("CreateWorkbook: Error while trying to add worksheet at specified position and rename it. " + ex.Message);
            }
            return myWS;
        }

        /// <summary>
        /// Copy returns nothing, so the new sheet is located through its position. Passing
        /// wsAfterInsert as the After argument puts the copy right behind it, which makes
        /// wsAfterInsert.Next the copy. Example: with sheets A, B, C, copying A after B gives A, B,
        /// copy, C, and B.Next is the copy that then gets strNameNewWS.
        /// </summary>
        public Result CopyWorksheet(Excel.Worksheet myWS, string strNameNewWS, Excel.Worksheet wsAfterInsert)
        {
            Result oRes = new Result(false, string.Empty);
            Excel.Worksheet wsTemp = null;
            try
            {
                myWS.Activate();
                myWS.Copy(Missing.Value, wsAfterInsert);
                wsTemp = (Excel.Worksheet)wsAfterInsert.Next;
                wsTemp.Activate();
                // A name already used in the workbook makes Excel throw here; the copy exists by
                // then and the error is returned in the Result.
                wsTemp.Name = strNameNewWS;
                oRes.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " CopyWorksheet: " + ex.Message);
                oRes.ErrMsg = "CopyWorksheet: Worksheet could not be copied. " + ex.Message;
                oRes.OpSucceeded = false;
            }
            finally
            {
                // Only the temporary reference to the copy is released; myWS and wsAfterInsert
                // still belong to the caller.
                ReleaseObject(wsTemp);
            }

            return oRes;
        }

        /// <summary>
        /// Removes the sheet from its workbook; the caller's myWS is not released here and refers
        /// to a deleted sheet afterwards.
        /// </summary>
        public Result DeleteWorksheet(Excel.Worksheet myWS)
        {
            Result oRes = new Result(false, String.Empty);
            try
            {
                myWS.Activate();
                myWS.Delete();
                oRes.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " DeleteWorksheet: " + ex.Message);
                oRes.ErrMsg = "DeleteWorksheet: Worksheet could not be deleted." + ex.Message;
                oRes.OpSucceeded = false;
            }

            return oRes;
        }

        /// <summary>
        /// Renames a sheet the caller already holds; a name Excel rejects is reported in the Result
        /// and not thrown.
        /// </summary>
        public Result RenameWorksheet(Excel.Worksheet wsRename, string strNewName)
        {
            Result oRes = new Result(false, String.Empty);
            try
            {
                wsRename.Activate();
                wsRename.Name = strNewName;
                oRes.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " RenameWorksheet: " + ex.Message);
                oRes.ErrMsg = "RenameWorksheet: Given worksheet could not be renamed. " + ex.Message;
                oRes.OpSucceeded = false;
            }

            return oRes;
        }

        /// <summary>
        /// Renames the first sheet whose name exactly equals strOldName and stops there. When no
        /// sheet matches, the Result reports failure with an empty ErrMsg and nothing is logged,
        /// which lets callers tell "not found" apart from an error raised by Excel.
        /// </summary>
        public Result RenameWorksheet(Excel.Workbook myWB, string strOldName, string strNewName)
        {
            Result oRes = new Result(false, String.Empty);
            try
            {
                foreach (Excel.Worksheet wsCurrent in myWB.Worksheets)
                {
                    if(wsCurrent.Name == strOldName)
                    {
                        wsCurrent.Activate();
                        wsCurrent.Name = strNewName;
                        oRes.OpSucceeded = true;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " RenameWorksheet: " + ex.Message);
                oRes.ErrMsg = "RenameWorksheet: Error while searching for worhksheet by name and renaming it. " + ex.Message;
                oRes.OpSucceeded = false;
            }

            return oRes;
        }

        /// <summary>
        /// Writes all data from the specified <see cref="System.Data.DataTable"/> to given <see cref="Microsoft.Office.Interop.Excel.Worksheet"/>. Fastest method.
        /// </summary>
        /// <param name="myWS">Die <see cref="Microsoft.Office.Interop.Excel.Worksheet"/>.</param>
        /// <param name="myData">Die <see cref="System.Data.DataTable"/>, zu welcher geschrieben werden soll.</param>
        /// <param name="iRowStart">Index der ersten Zeile.</param>
        /// <param name="iColStart">Index der ersten Spalte.</param>
        /// <returns><see cref="De.Torderel.CPWS.Framework.Utils.Result"/> of the operation.</returns>
        public Result InsertData(Excel.Worksheet myWS, System.Data.DataTable myData, int iRowStart, int iColStart)
        {
            // Writes only the cell values, starting at 1-based row iRowStart and column iColStart;
            // CopyFromRecordset does not copy field names, so no header row appears.
            Result oRes = new Result(false, String.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                // Cells[row, column] yields the single top-left cell; a row or column index of 0
                // makes Excel throw, and that error is returned in the Result.
                myRange = myWS.Cells[iRowStart, iColStart] as Excel.Range;

                // An empty table writes nothing and still counts as success.
                if (myData.Rows.Count > 0 && myData.Columns.Count > 0)
                {
            
                    // Resize keeps the top-left corner and spans rows by columns to match the
                    // table, e.g. start (2, 3) with a 10 x 4 table gives C2:F11.
                    myRange = myRange.Resize[myData.Rows.Count, myData.Columns.Count];
                    // ConvertToRecordset turns the table into an ADODB recordset, and
                    // CopyFromRecordset pastes all of its rows in a single COM call; that single
                    // call is why this path is much faster than writing cells one at a time.
                    myRange.CopyFromRecordset(ConvertToRecordset(myData), Missing.Value, Missing.Value);
                }
                oRes.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " InsertData: " + ex.Message);
                oRes.ErrMsg = "InsertData: Error while tying to insert data from datatable. " + ex.Message;
                oRes.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return oRes;
        }
        /// <summary>
        /// Writes all data from the specified <see cref="System.Data.DataTable"/> to given <see cref="Microsoft.Office.Interop.Excel.Worksheet"/>. Fastest method.
        /// </summary>
        /// <param name="myWS">Die <see cref="Microsoft.Office.Interop.Excel.Worksheet"/>.</param>
        /// <param name="myData">Die <see cref="System.Data.DataTable"/>, zu welcher geschrieben werden soll.</param>
        /// <param name="iRowStart">Index der ersten Zeile.</param>
        /// <param name="strColStart">Buchstabe der ersten Spalte. Muss mit "<see cref="System.Char.IsLetter(char)"/>" prüfbar sein.</param>
        /// <returns><see cref="De.Torderel.CPWS.Framework.Utils.Result"/> of the operation.</returns>
        public Result InsertData(Excel.Worksheet myWS, System.Data.DataTable myData, int iRowStart, string strColStart)
        {
            Result oRes = new Result(false, String.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                // The column letters become a number by building an A1 address from them and the
                // row, e.g. "AB" and 3 give "AB3", whose Column is 28. A strColStart that doesn't
                // form a valid address makes this lookup throw, and the catch below reports it.
                myRange = myWS.Range[strColStart + iRowStart.ToString(), strColStart + iRowStart.ToString()];
                int currIndex = myRange.Column;
                oRes = InsertData(myWS, myData, iRowStart, currIndex);

                // The inner overload has already logged its failure. Rethrowing here reaches the
                // catch below, which logs again and puts its own text in front, so ErrMsg then
                // holds both messages.
                if (!oRes.OpSucceeded)
                    throw new XLSException(oRes.ErrMsg);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " InsertData: " + ex.Message);
                oRes.ErrMsg = "InsertData: Error while trying to insert data from datatable. " + ex.Message;
                oRes.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return oRes;
        }

        /// <summary>
        /// Writes all data from the specified <see cref="System.Data.DataRow"/>[] to given <see cref="Microsoft.Office.Interop.Excel.Worksheet"/>.
        /// </summary>
        /// <param name="myWS">Die <see cref="Microsoft.Office.Interop.Excel.Worksheet"/>.</param>
        /// <param name="myData">Die <see cref="System.Data.DataTable"/>, zu welcher geschrieben werden soll.</param>
        /// <param name="iRowStart">Index der ersten Zeile.</param>
        /// <param name="iColStart">Index der ersten Spalte.</param>
        /// <returns><see cref="De.Torderel.CPWS.Framework.Utils.Result"/> of the operation.</returns>
        public Result InsertData(Excel.Worksheet myWS, DataRow[] myData, int iRowStart, int iColStart) 
        { 
            // CopyToDataTable builds a new table from the rows, so this overload reuses the
            // recordset path. CopyToDataTable throws for an empty array, and with no try here that
            // exception reaches the caller instead of coming back as a Result.
            return InsertData(myWS, myData.CopyToDataTable(), iRowStart, iColStart); 
        }


        /// <summary>
        /// Writes all data from the specified <see cref="System.Data.DataRow"/>[] to given <see cref="Microsoft.Office.Interop.Excel.Worksheet"/>.
        /// </summary>
        /// <param name="myWS">Die <see cref="Microsoft.Office.Interop.Excel.Worksheet"/>.</param>
        /// <param name="myData">Die <see cref="System.Data.DataTable"/>, zu welcher geschrieben werden soll.</param>
        /// <param name="iRowStart">Index der ersten Zeile.</param>
        /// <param name="strColStart">Buchstabe der ersten Spalte. Muss mit "<see cref="System.Char.IsLetter(char)"/>" prüfbar sein.</param>
        /// <returns><see cref="De.Torderel.CPWS.Framework.Utils.Result"/> of the operation.</returns>
        public Result InsertData(Excel.Worksheet myWS, DataRow[] myData, int iRowStart, string strColStart)
        {
            Result oRes = new Result(false, String.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                myRange = myWS.Range[strColStart + iRowStart.ToString(), strColStart + iRowStart.ToString()];
                int currIndex = myRange.Column;
                // Same column-letter lookup as the DataTable overload; here an exception from
                // CopyToDataTable on an empty array is caught and returned as a failed Result.
                oRes = InsertData(myWS, myData.CopyToDataTable(), iRowStart, currIndex);

                if (!oRes.OpSucceeded)
                    throw new XLSException(oRes.ErrMsg);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " InsertData: " + ex.Message);
                oRes.ErrMsg = "InsertData: Error while trying to insert data from datarow array. " + ex.Message;
                oRes.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return oRes;
        }

        /// <summary>
        /// Writes given <see cref="System.Data.DataRow"/> to specified position of  <see cref="Microsoft.Office.Interop.Excel.Worksheet"/>. No header information will be written. Recommended for small datamassiv.
        /// </summary>
        /// <param name="myWS">Die <see cref="Microsoft.Office.Interop.Excel.Worksheet"/>.</param>
        /// <param name="myData">Die <see cref="DataRow"/>, zu welcher geschrieben werden soll.</param>
        /// <param name="iRow">Index der ersten Zeile.</param>
        /// <param name="iColStart">Index der ersten Spalte.</param>
        /// <returns><see cref="De.Torderel.CPWS.Framework.Utils.Result"/> of the operation.</returns>
        public Result InsertData(Excel.Worksheet myWS, DataRow myData, int iRow, int iColStart)
        {
            // Writes the row's values one by one along row iRow, each converted with ToString
            // under the current thread culture, so numbers and dates are passed to Excel as
            // strings formatted by ExcelCulture and DBNull values become empty strings. Every cell
            // assignment is a separate COM call, which is why this overload suits only small
            // amounts of data.
            Result oRes = new Result(false, String.Empty);
            int currIndex = iColStart;
            try
            {
                myWS.Activate();
                for (int i = 0; i < myData.ItemArray.Length; i++)
                {
                    myWS.Cells[iRow, currIndex] = myData[i].ToString();
                    currIndex++;
                }
                oRes.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " InsertData: " + ex.Message);
                oRes.ErrMsg = "InsertData: Error while trying to insert data from datarow." + ex.Message;
                oRes.OpSucceeded = false;
            }

            return oRes;
        }
        /// <summary>
        /// Writes given <see cref="System.Data.DataRow"/> to specified position of  <see cref="Microsoft.Office.Interop.Excel.Worksheet"/>. No header information will be written. Recommended for small datamassiv.
        /// </summary>
        /// <param name="myWS">Die <see cref="Microsoft.Office.Interop.Excel.Worksheet"/>.</param>
        /// <param name="myData">Die <see cref="DataRow"/>, zu welcher geschrieben werden soll.</param>
        /// <param name="iRow">Index der ersten Zeile.</param>
        /// <param name="strColStart">Buchstabe der ersten Spalte. Muss mit "<see cref="System.Char.IsLetter(char)"/>" prüfbar sein.</param>
        /// <returns><see cref="De.Torderel.CPWS.Framework.Utils.Result"/> of the operation.</returns>
        public Result InsertData(Excel.Worksheet myWS, DataRow myData, int iRow, string strColStart)
        {
            Result oRes = new Result(false, String.Empty);
            Excel.Range myRange = null;
            try
            {
                myWS.Activate();
                // Builds the same A1 address as the other letter-based overloads to get the
                // numeric column, e.g. "C" and row 7 give "C7", Column 3.
                myRange = myWS.Range[strColStart + iRow.ToString(), strColStart + iRow.ToString()];
                int currIndex = myRange.Column;
                oRes = InsertData(myWS, myData, iRow, currIndex);

                // A failure from the integer overload is logged there and again below, and ErrMsg
                // ends up holding both messages, one inside the other.
                if (!oRes.OpSucceeded)
                    throw new XLSException(oRes.ErrMsg);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.FAULT, GetType().Name + " InsertData: " + ex.Message);
                oRes.ErrMsg = "InsertData: Error while trying to insert data from datarow. " + ex.Message;
                oRes.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(myRange);
            }
            return oRes;
        }

        #endregion
    }
}
