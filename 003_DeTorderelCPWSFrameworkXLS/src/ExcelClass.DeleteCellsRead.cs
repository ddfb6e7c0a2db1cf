/*
 * Deletes blocks of worksheet cells and reads cell contents as strings. Columns can be given
 * either as 1-based numbers or as letters. Each letter-based overload turns its letters into
 * column numbers by asking Excel for the matching cell in row 1, then works with numbers. The
 * delete methods report failure through the returned Result, while the range readers log the
 * failure and throw XLSException; the single-cell readers pass that exception on to their callers.
 * Every method activates the worksheet first and passes its last Range to ReleaseObject in a
 * finally block.
 */
using De.Torderel.CPWS.Framework.Utils;
using Microsoft.Office.Interop.Excel;
using System;

namespace De.Torderel.CPWS.Framework.XLS
{
    public partial class ExcelClass : IDisposable
    {
        /// <summary>
        /// Deletes the rectangle between the two corner cells; the remaining cells move up when
        /// bShiftUp is true and left otherwise.
        /// </summary>
        public Result DeleteCells(Worksheet myWS, int iRowDeleteStart, int iRowDeleteEnd, int iColDeleteStart, int iColDeleteEnd, bool bShiftUp)
        {
            // The result starts as failed and is only set to succeeded after Delete returns, so
            // any exception leaves OpSucceeded false.
            Result result = new Result(false, string.Empty);
            Range r = null;
            try
            {
                myWS.Activate();
                r = null;
                if(bShiftUp){
                    // This branch builds the range through the dynamic Range indexer, while the
                    // shift-left branch uses get_Range; both take the same two corner cells.
                    r =  (Range)((dynamic)myWS).Range[myWS.Cells[iRowDeleteStart, iColDeleteStart], myWS.Cells[iRowDeleteEnd, iColDeleteEnd]];
                    r.Delete(XlDeleteShiftDirection.xlShiftUp);
                }
                else {
                    r =  myWS.get_Range(myWS.Cells[iRowDeleteStart, iColDeleteStart], myWS.Cells[iRowDeleteEnd, iColDeleteEnd]);
                    r.Delete(XlDeleteShiftDirection.xlShiftToLeft);
                }
                // Reached only when Delete did not throw.
                result.OpSucceeded = true;
            }
            catch (Exception e)
            {
                // Errors are logged and turned into the returned message rather than rethrown, so
                // callers must check OpSucceeded.
                LoggingService.Log(LogLevelEnum.ERROR, (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " DeleteCells: " + e.Message);
                result.ErrMsg = "DeleteCells: Error while trying to delete cells. " + e.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                // If Activate or building the range throws, r is still null when it is handed to
                // ReleaseObject.
                ReleaseObject(r);
            }
            return result;
        }

        /// <summary>
        /// Same as the numeric overload, but the first and last columns are given as letters such
        /// as "B" and "D".
        /// </summary>
        public Result DeleteCells(Worksheet myWS, int iRowDeleteStart, int iRowDeleteEnd, string strColDeleteStart, string strColDeleteEnd, bool bShiftUp)
        {
            Result result = new Result(false, string.Empty);
            Range r = null;
            try
            {
                myWS.Activate();
                // A letter is turned into a column number by reading the Column of its cell in row
                // 1; for example "C" gives "C1" and Column 3.
                r = myWS.Range[strColDeleteStart + "1", strColDeleteStart + "1"];
                int iColDeleteStart = r.Column;
                ReleaseObject(r);
                r = myWS.Range[strColDeleteEnd + "1", strColDeleteEnd + "1"];
                int iColDeleteEnd = r.Column;
                // The numeric overload does the deletion and already logs its own errors and fills
                // its own Result.
                result = this.DeleteCells(myWS, iRowDeleteStart, iRowDeleteEnd, iColDeleteStart, iColDeleteEnd, bShiftUp);
                // Throwing here sends an inner failure through the catch below, so it is logged a
                // second time and its message gets a second "DeleteCells:" prefix.
                if (!result.OpSucceeded)
                    throw new XLSException(result.ErrMsg);
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " DeleteCells: " + e.Message);
                result.ErrMsg = "DeleteCells: Error while trying to delete cells. " + e.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(r);
            }
            return result;
        }
        /// <summary>Reads the cell-data of the specified cell and returns it as string</summary>
        /// <param name="myWS">The worksheet, from which the data should be read</param>
        /// <param name="iRowRead">The Row Number of the cell, starting from 1</param>
        /// <param name="iColRead">The Column Number of the cell, starting from 1</param>
        /// <returns>A string presentation of what is currently written in the specified cell</returns>
        public string GetCellData(Worksheet myWS, int iRowRead, int iColRead)
        {
            // Reads a 1x1 range, so the array has exactly one element. That element is null when
            // the cell is empty, and an XLSException from the range reader is passed on unchanged.
            return GetCellData(myWS, iRowRead, iRowRead, iColRead, iColRead)[0, 0];
        }

        /// <summary>Reads the cell-data of the specified cell and returns it as string</summary>
        /// <param name="myWS">The worksheet, from which the data should be read</param>
        /// <param name="iRowRead">The Row Number of the cell, starting from 1</param>
        /// <param name="strColRead">The Column Letter of the cell</param>
        /// <returns>A string presentation of what is currently written in the specified cell</returns>
        public string GetCellData(Worksheet myWS, int iRowRead, string strColRead)
        {
            // Same as the numeric single-cell read, but the column is found from its letter
            // through the letter-based range reader.
            return GetCellData(myWS, iRowRead, iRowRead, strColRead, strColRead)[0, 0];
        }

        /// <summary>Reads the cell-data of the specified range of cells and returns it as string array.</summary>
        /// <param name="myWS">The worksheet, from which the data should be read</param>
        /// <param name="iRowReadStart">The Row number of the starting cell</param>
        /// <param name="iRowReadEnd">The Row number of the ending cell</param>
        /// <param name="iColReadStart">The column-number of the starting cell</param>
        /// <param name="iColReadEnd">The column-number of the ending cell</param>
        /// <returns>a two-dimensional string-array, containing the data of the range specified</returns>
        public string[,] GetCellData(Worksheet myWS, int iRowReadStart, int iRowReadEnd, int iColReadStart, int iColReadEnd)
        {
            // Start and end may be given in either order: the array size uses the absolute
            // difference plus one. For example, rows 5 to 3 give three rows, and reading starts at
            // the smaller row, 3.
            Range r = null;
            // Instantiate new string-Array.
            // Array is created starting at 0,0.
            // On first read-loop 0+0 will be read (=iRowReadStart).
            string[,] strResultCells = new string[Math.Abs(iRowReadStart - iRowReadEnd) + 1, Math.Abs(iColReadStart - iColReadEnd) + 1];
            // Since read-loop is always starting at 0+0, Excel startup-RowNum and startup-ColNum have to be stored
            int iRowStartup = (iRowReadStart < iRowReadEnd ? iRowReadStart : iRowReadEnd);
            int iColStartup = (iColReadStart < iColReadEnd ? iColReadStart : iColReadEnd);
            try
            {
                // Activating the sheet is the first step inside the try, so a failure there is
                // also logged and rethrown as XLSException.
                myWS.Activate();
                // Loop over rows of the sheet
                for (int iCurrRow = 0; iCurrRow < strResultCells.GetLength(0); iCurrRow++)
                {
                    // Loop over columns of the sheet
                    for (int iCurrCol = 0; iCurrCol < strResultCells.GetLength(1); iCurrCol++)
                    {
                        // Each cell is fetched as its own one-cell range at the array index plus
                        // the stored start. With rows 3..5, array row 0 reads sheet row 3.
                        if (r != null) ReleaseObject(r);
                        r    = (Range)((dynamic)myWS).Range[myWS.Cells[iCurrRow + iRowStartup, iCurrCol + iColStartup], myWS.Cells[iCurrRow + iRowStartup, iCurrCol + iColStartup]];
                        // Value2 gives the raw cell value, so dates come back as serial numbers.
                        // Empty cells are skipped and keep their default null in the array.
                        if (null != r.Value2)
                            strResultCells[iCurrRow, iCurrCol] = r.Value2.ToString();
                    }
                }
            }
            catch(Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " GetCellData: " + e.Message);
                // Any code that calls this function MUST catch the XLSException raised!
                throw new XLSException(e.Message);
            }
            finally
            {
                // Each cell's Range is released in the loop before r is replaced, so only the
                // last one is left for here.
                ReleaseObject(r);
            }
            return strResultCells;
        }

        /// <summary>Reads the cell-data of the specified range of cells and returns it as string array.</summary>
        /// <param name="myWS">The worksheet, from which the data should be read</param>
        /// <param name="iRowReadStart">The Row number of the starting cell</param>
        /// <param name="iRowReadEnd">The Row number of the ending cell</param>
        /// <param name="strColReadStart">The column-letter of the starting cell</param>
        /// <param name="strColReadEnd">The column-letter of the ending cell</param>
        /// <returns>a two-dimensional string-array, containing the data of the range specified</returns>
        public string[,] GetCellData(Worksheet myWS, int iRowReadStart, int iRowReadEnd, string strColReadStart, string strColReadEnd)
        {
            // The array and the column numbers are declared outside the try but filled inside it,
            // so a bad column letter is caught and rethrown like any read error.
            Range r = null;
            int iColStart;
            int iColEnd;
            string[,] strResultCells;
            try
            {
                myWS.Activate();
                // For example, "B" to "D" gives iColStart 2 and iColEnd 4. That makes the array
                // three columns wide, and reading starts at column 2.
                r = myWS.Range[strColReadStart + "1", strColReadStart + "1"];
                iColStart = r.Column;
                ReleaseObject(r);
                r = myWS.Range[strColReadEnd + "1", strColReadEnd + "1"];
                iColEnd = r.Column;

                // Instantiate new string-Array.
                // Array is created starting at 0,0.
                // On first read-loop 0+0 will be read (=iRowReadStart).
                strResultCells = new string[Math.Abs(iRowReadStart - iRowReadEnd) + 1, Math.Abs(iColStart - iColEnd) + 1];
                // Since read-loop is always starting at 0+0, Excel startup-RowNum and startup-ColNum have to be stored
                int iRowStartup = (iRowReadStart < iRowReadEnd ? iRowReadStart : iRowReadEnd);
                // Taking the smaller column lets the letters be given in reverse order, for
                // example "D" before "B".
                int iColStartup = (iColStart < iColEnd ? iColStart : iColEnd);
                // Loop over rows of the sheet
                for (int iCurrRow = 0; iCurrRow < strResultCells.GetLength(0); iCurrRow++)
                {
                    // Loop over columns of the sheet
                    for (int iCurrCol = 0; iCurrCol < strResultCells.GetLength(1); iCurrCol++)
                    {
                        // This is the same per-cell read as in the numeric overload, using the
                        // column numbers found from the letters.
                        if (r != null) ReleaseObject(r);
                        r         = (Range)((dynamic)myWS).Range[myWS.Cells[iCurrRow + iRowStartup, iCurrCol + iColStartup], myWS.Cells[iCurrRow + iRowStartup, iCurrCol + iColStartup]];
                        if (null != r.Value2)
                            strResultCells[iCurrRow, iCurrCol] = r.Value2.ToString();
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message of the original exception is passed into the new XLSException.
                LoggingService.Log(LogLevelEnum.ERROR, (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " GetCellData: " + e.Message);
                // Any code that calls this function MUST catch the XLSException raised!
                throw new XLSException(e.Message);
            }
            finally
            {
                ReleaseObject(r);
            }
            // This is reached only when every cell was read, and any element whose cell was empty
            // is still null.
            return strResultCells;
        }
    }
}
