/*
 * Copies whole columns or rectangular blocks of cells to another place on the same worksheet
 * through Excel Interop. Overloads that take column letters turn each letter into a column number
 * by reading the Column of that letter's cell in row 1, then hand the numbers on to the integer
 * overloads, which do the actual Range.Copy. Every method starts from a failed Result, catches any
 * exception, logs it, sets ErrMsg and releases xlRange in finally. When a letter overload's inner
 * call fails, it throws that call's message so the failure also passes through its own catch, and
 * both layers log.
 */
using System;
using Microsoft.Office.Interop.Excel;
using ADODB;
using De.Torderel.CPWS.Framework.Utils;
using System.Drawing;
using Font = Microsoft.Office.Interop.Excel.Font;

namespace De.Torderel.CPWS.Framework.XLS
{
    #region CopyColumn

    public partial class ExcelClass: IDisposable
    {
        #region copy full col

        /// <summary>
        /// Kopiert eine Spalte von Start bis Ziel
        /// </summary>
        public Result CopyColumn(Worksheet myWS, int iColCopyStart, int iColCopyEnd, int iColInsert)
        {
            // Starts as a failure with an empty message, so only a completed copy sets OpSucceeded
            // to true.
            Result result = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range xlRange = null;
            try
            {
                // Makes the sheet active before its cells are addressed; every method here does
                // this first.
                myWS.Activate();
                // The row-1 cells only mark the columns; EntireColumn widens the block to every
                // row of columns iColCopyStart through iColCopyEnd. Excel takes the two corners in
                // either order, so start may be greater than end.
                xlRange = myWS.Range[myWS.Cells[1, iColCopyStart], myWS.Cells[1, iColCopyEnd]].EntireColumn; // Die zu kopierende Spalte
                // The target has as many columns as the source: with source 5 to 3 and iColInsert
                // 10, Math.Abs gives 2 and the target is columns 10 through 12. Passing the target
                // to Copy writes straight into those columns, replacing their contents.
                xlRange.Copy(myWS.Range[myWS.Cells[1, iColInsert], myWS.Cells[1, iColInsert + Math.Abs(iColCopyStart - iColCopyEnd)]].EntireColumn);    // In die Ziel Spalte kopieren
                result.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                // The log line carries this instance's type name, or its ToString when that name
                // is String, plus the exception text; ErrMsg gets a fixed prefix instead.
                LoggingService.Log(LogLevelEnum.ERROR, string.Format("{0} CopyColumn: {1}", GetType().Name.Equals("String") ? this.ToString() : GetType().Name, ex.Message));
                result.ErrMsg = "CopyColumn: Error while trying to copy column. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                // Runs whether the copy worked or threw; xlRange is still null if the first Range
                // call failed.
                ReleaseObject(xlRange);
            }
            return result;
        }


        /// <summary>
        /// Kopiert die Spalte aus der angegebenen Zelle an die angegebene Ziel Position
        /// </summary>
        public Result CopyColumn(Worksheet myWS, string strColCopyStart, string strColCopyEnd, string strColInsert)
        {
            Result result = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range xlRange = null;
            try
            {
                myWS.Activate();
                // A letter becomes a number by addressing its cell in row 1: "C" gives C1 with
                // Column 3, "AA" gives AA1 with Column 27. A string that is not a column makes the
                // Range call throw, which lands in the catch below with nothing copied.
                xlRange = myWS.Range[strColCopyStart + "1", (strColCopyStart + "1")];
                int iColCopyStart = xlRange.Column;
                ReleaseObject(xlRange);
                xlRange = myWS.Range[strColCopyEnd + "1", (strColCopyEnd + "1")];
                int iColCopyEnd = xlRange.Column;
                ReleaseObject(xlRange);
                xlRange = myWS.Range[strColInsert + "1", (strColInsert + "1")];
                int iColInsert = xlRange.Column;

                // The integer overload logs its own failure and returns a Result rather than
                // throwing.
                result = CopyColumn(myWS, iColCopyStart, iColCopyEnd, iColInsert);
                if (result.OpSucceeded == false)
                {
                    // Throwing here routes the failure through the catch below, so it is logged a
                    // second time and ErrMsg reads "CopyColumn: Error while trying to copy column.
                    // " twice, followed by the original exception text.
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.ERROR, string.Format("{0} CopyColumn: {1}", GetType().Name.Equals("String") ? this.ToString() : GetType().Name, ex.Message));
                result.ErrMsg = "CopyColumn: Error while trying to copy column. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(xlRange);
            }
            return result;
        }
        #endregion
        #region copy cell(s)

        /// <summary>
        /// Kopiert eine einzelne Zelle
        /// </summary>
        public Result CopyCells(Worksheet myWS, int iRowCopy, int iColCopy, int iRowInsert, int iColInsert)
        {
            // A single cell is a block whose start and end are equal in both source and target, so
            // the nine-argument integer overload does the copy.
            return CopyCells(myWS, iRowCopy, iRowCopy, iColCopy, iColCopy, iRowInsert, iRowInsert, iColInsert, iColInsert);
        }


        /// <summary>
        /// Kopiert eine einzelne Zelle
        /// </summary>
        public Result CopyCells(Worksheet myWS, int iRowCopy, string strColCopy, int iRowInsert, string strColInsert)
        {
            Result result = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range xlRange = null;
            try
            {
                myWS.Activate();
                // The target letter is resolved before the source letter; the order has no effect,
                // since both numbers are known before the copy starts.
                xlRange = myWS.Range[strColInsert + "1", (strColInsert + "1")];
                int iColInsert = xlRange.Column;
                ReleaseObject(xlRange);
                xlRange = myWS.Range[strColCopy + "1", (strColCopy + "1")];
                int iColCopy = xlRange.Column;

                // Each row and column is passed twice as start and end, making a one-by-one block
                // at both source and target.
                result = CopyCells(myWS, iRowCopy, iRowCopy, iColCopy, iColCopy, iRowInsert, iRowInsert, iColInsert, iColInsert);
                if (result.OpSucceeded == false)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.ERROR, string.Format("{0} CopyCells: {1}", GetType().Name.Equals("String") ? this.ToString() : GetType().Name, ex.Message));
                result.ErrMsg = "CopyCells: Error while trying to copy cells. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(xlRange);
            }
            return result;
        }


        /// <summary>
        /// Kopiert die gewünschen Zellen dynamisch
        /// </summary>
        /// <param name="myWS">Worksheet in dem die zu kopierenden Zellen liegen</param>
        /// <param name="iRowCopyStart">Zeilennr.von Zelle</param>
        /// <param name="iRowCopyEnd">Zeilennr. bis Zelle</param>
        /// <param name="iColCopyStart">Spaltennr. von Zelle</param>
        /// <param name="iColCopyEnd">Spaltennr. bis Zelle</param>
        /// <param name="iRowInsert">Zeilennr. Ziel Zelle</param>
        /// <param name="iColInsert">Spaltennr. Ziel Zelle</param>
        /// <returns>OpSucceeded</returns>
        public Result CopyCells(Worksheet myWS, int iRowCopyStart, int iRowCopyEnd, int iColCopyStart, int iColCopyEnd, int iRowInsert, int iColInsert)
        {
            // The target end is the target start plus the source span in each direction. Example:
            // rows 2 to 5 and columns 1 to 3 copied to row 10, column 4 give target rows 10 to 13
            // and columns 4 to 6.
            return CopyCells(myWS, iRowCopyStart, iRowCopyEnd, iColCopyStart, iColCopyEnd, iRowInsert, iRowInsert + Math.Abs(iRowCopyStart - iRowCopyEnd), iColInsert, iColInsert + Math.Abs(iColCopyStart - iColCopyEnd));
        }


        /// <summary>
        /// Kopiert die gewünschen Zellen dynamisch
        /// </summary>
        /// <param name="myWS">Worksheet in dem die zu kopierenden Zellen liegen</param>
        /// <param name="iRowCopyStart">Zeilennr. von Zelle</param>
        /// <param name="iRowCopyEnd">Zeilennr. bis Zelle</param>
        /// <param name="strColCopyStart">Spalte von Zelle</param>
        /// <param name="strColCopyEnd">Spalte bis Zelle</param>
        /// <param name="iRowInsert">Zeilennr. Ziel Zelle</param>
        /// <param name="strColInsert">Spalte Ziel Zelle</param>
        /// <returns>OpSucceeded</returns>
        public Result CopyCells(Worksheet myWS, int iRowCopyStart, int iRowCopyEnd, string strColCopyStart, string strColCopyEnd, int iRowInsert, string strColInsert)
        {
            Result result = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range xlRange = null;
            try
            {
                myWS.Activate();
                // All three letters are resolved before any copying, so one bad letter aborts the
                // call and leaves the sheet untouched.
                xlRange = myWS.Range[strColInsert + "1", (strColInsert + "1")];
                int iColInsert = xlRange.Column;

                ReleaseObject(xlRange);
                xlRange = myWS.Range[strColCopyStart + "1", (strColCopyStart + "1")];
                int iColCopyStart = xlRange.Column;
                ReleaseObject(xlRange);
                xlRange = myWS.Range[strColCopyEnd + "1", (strColCopyEnd + "1")];
                int iColCopyEnd = xlRange.Column;

                // Builds the target end from the source span the same way as the seven-argument
                // integer overload, then calls the nine-argument integer overload directly.
                result = CopyCells(myWS, iRowCopyStart, iRowCopyEnd, iColCopyStart, iColCopyEnd, iRowInsert, iRowInsert + Math.Abs(iRowCopyStart - iRowCopyEnd), iColInsert, iColInsert + Math.Abs(iColCopyStart - iColCopyEnd));
                if (result.OpSucceeded == false)
                {
                    // As in the other letter overloads, the failure is logged twice and ErrMsg
                    // ends up with the "CopyCells: Error while trying to copy cells. " prefix
                    // twice.
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.ERROR, string.Format("{0} CopyCells: {1}", GetType().Name.Equals("String") ? this.ToString() : GetType().Name, ex.Message));
                result.ErrMsg = "CopyCells: Error while trying to copy cells. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(xlRange);
            }
            return result;
        }


        /// <summary>
        /// Kopiert die gewünschen Zellen dynamisch
        /// </summary>
        /// <param name="myWS">Worksheet in dem die zu kopierenden Zellen liegen</param>
        /// <param name="iRowCopyStart">Zeilennr. von Zelle</param>
        /// <param name="iRowCopyEnd">Zeilennr. bis Zelle</param>
        /// <param name="strColCopyStart">Spalte von Zelle</param>
        /// <param name="strColCopyEnd">Spalte bis Zelle</param>
        /// <param name="iRowInsertStart">Zeilennr. Start Ziel Zelle</param>
        /// <param name="iRowInsertEnd">Zeilennr. End Ziel Zelle</param>
        /// <param name="iColInsertStart">Spalte Start Ziel Zelle</param>
        /// <param name="iColInsertEnd">Spalte End Ziel Zelle</param>
        /// <returns>OpSucceeded</returns>
        public Result CopyCells(Worksheet myWS, int iRowCopyStart, int iRowCopyEnd, string strColCopyStart, string strColCopyEnd, int iRowInsertStart, int iRowInsertEnd, int iColInsertStart, int iColInsertEnd)
        {
            Result result = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range xlRange = null;
            try
            {
                myWS.Activate();
                xlRange = myWS.Range[strColCopyStart + "1", (strColCopyStart + "1")];
                int iColCopyStart = xlRange.Column;
                ReleaseObject(xlRange);
                xlRange = myWS.Range[strColCopyEnd + "1", (strColCopyEnd + "1")];
                int iColCopyEnd = xlRange.Column;

                // Only the source columns arrive as letters; the target rows and columns are
                // already numbers and are passed on unchanged. The caller gives both target ends,
                // and nothing here ties their size to the source span.
                result = CopyCells(myWS, iRowCopyStart, iRowCopyEnd, iColCopyStart, iColCopyEnd, iRowInsertStart, iRowInsertEnd, iColInsertStart, iColInsertEnd);
                if (result.OpSucceeded == false)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.ERROR, string.Format("{0} CopyCells: {1}", GetType().Name.Equals("String") ? this.ToString() : GetType().Name, ex.Message));
                result.ErrMsg = "CopyCells: Error while trying to copy cells. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(xlRange);
            }
            return result;
        }


        /// <summary>
        /// Kopiert die gewünschen Zellen dynamisch
        /// </summary>
        /// <param name="myWS">Worksheet in dem die zu kopierenden Zellen liegen</param>
        /// <param name="iRowCopyStart">Zeilennr. von Zelle</param>
        /// <param name="iRowCopyEnd">Zeilennr. bis Zelle</param>
        /// <param name="strColCopyStart">Spalte von Zelle</param>
        /// <param name="strColCopyEnd">Spalte bis Zelle</param>
        /// <param name="iRowInsertStart">Zeilennr. Start Ziel Zelle</param>
        /// <param name="iRowInsertEnd">Zeilennr. End Ziel Zelle</param>
        /// <param name="strColInsertStart">Spalte Start Ziel Zelle</param>
        /// <param name="strColInsertEnd">Spalte End Ziel Zelle</param>
        /// <returns>OpSucceeded</returns>
        public Result CopyCells(Worksheet myWS, int iRowCopyStart, int iRowCopyEnd, string strColCopyStart, string strColCopyEnd, int iRowInsertStart, int iRowInsertEnd, string strColInsertStart, string strColInsertEnd)
        {
            Result result = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range xlRange = null;
            try
            {
                myWS.Activate();
                // Both target letters and both source letters are converted, so this overload
                // differs from the previous one only in taking the target columns as letters too.
                xlRange = myWS.Range[strColInsertStart + "1", (strColInsertStart + "1")];
                int iColInsertStart = xlRange.Column;
                ReleaseObject(xlRange);
                xlRange = myWS.Range[strColInsertEnd + "1", (strColInsertEnd + "1")];
                int iColInsertEnd = xlRange.Column;

                ReleaseObject(xlRange);
                xlRange = myWS.Range[strColCopyStart + "1", (strColCopyStart + "1")];
                int iColCopyStart = xlRange.Column;
                ReleaseObject(xlRange);
                xlRange = myWS.Range[strColCopyEnd + "1", (strColCopyEnd + "1")];
                int iColCopyEnd = xlRange.Column;

                // Rows pass through untouched; only the four column positions were looked up
                // above.
                result = CopyCells(myWS, iRowCopyStart, iRowCopyEnd, iColCopyStart, iColCopyEnd, iRowInsertStart, iRowInsertEnd, iColInsertStart, iColInsertEnd);
                if (result.OpSucceeded == false)
                {
                    throw new XLSException(result.ErrMsg);
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.ERROR, string.Format("{0} CopyCells: {1}", GetType().Name.Equals("String") ? this.ToString() : GetType().Name, ex.Message));
                result.ErrMsg = "CopyCells: Error while trying to copy cells. " + ex.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(xlRange);
            }
            // On success this is the Result returned by the inner call; after a failure it is that
            // same object with ErrMsg replaced by the prefixed message, or the fresh one from the
            // top if a letter lookup threw first.
            return result;
        }
        #endregion
    }
    #endregion;



}
