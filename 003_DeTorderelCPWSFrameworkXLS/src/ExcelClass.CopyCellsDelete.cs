/*
 * Copies a rectangular block of cells to another place on a worksheet, and deletes whole rows,
 * whole columns or single cells, always activating the sheet first and using 1-based Excel row and
 * column numbers. Every method builds a Result that starts as failed and is set to success only
 * after the Excel call returns. On any exception a method logs the message and stores a prefixed
 * error text instead of throwing. The overloads that take column letters turn them into numbers by
 * reading the Column of a cell in row 1, then call the numeric overloads and rethrow a failure so
 * it passes through their own catch. Each method hands the Range it holds to ReleaseObject in its
 * finally block.
 */
using System;
using De.Torderel.CPWS.Framework.Utils;
using Microsoft.Office.Interop.Excel;

namespace De.Torderel.CPWS.Framework.XLS
{
    public partial class ExcelClass : IDisposable
    {
        /// <summary>
        /// Copy cells.
        /// </summary>
        /// <param name="myWS">Worksheet.</param>
        /// <param name="iRowCopyStart">.</param>
        /// <param name="iRowCopyEnd">.</param>
        /// <param name="iColCopyStart">.</param>
        /// <param name="iColCopyEnd">.</param>
        /// <param name="iRowInsertStart">.</param>
        /// <param name="iRowInsertEnd">.</param>
        /// <param name="iColInsertStart">.</param>
        /// <param name="iColInsertEnd">.</param>
        /// <returns>Resultclass.</returns>
        public Result CopyCells(Worksheet myWS, int iRowCopyStart, int iRowCopyEnd,
            int iColCopyStart, int iColCopyEnd, int iRowInsertStart, int iRowInsertEnd,
            int iColInsertStart, int iColInsertEnd)
        {
            // Starts as a failure, so any exception before the success line leaves the result
            // marked failed.
            var oResult = new Result(false, string.Empty);
            Range oRange = null;

            try
            {
                myWS.Activate();    // Scheinbar wird auf einem noch nicht sichtbaren Tabellenblatt der Fehler "Der Befehl kann auf einem gruppierten Arbeitsblatt nicht ausgeführt werden" ausgelöst (vgl. Saga-Ticket 1-5UFDVH).
                // Cells takes 1-based row and column numbers, and Range spans the rectangle
                // between the two corner cells; for example, rows 2 to 3 and columns 1 to 4 give
                // A2:D3. Zero or negative numbers make Excel throw, which ends in the catch below.
                oRange = myWS.Range[myWS.Cells[iRowCopyStart, iColCopyStart], myWS.Cells[iRowCopyEnd, iColCopyEnd]];
                // The destination is built the same way from the insert corners; for example, rows
                // 10 to 11 and columns 1 to 4 give A10:D11.
                oRange.Copy(myWS.Range[myWS.Cells[iRowInsertStart, iColInsertStart], myWS.Cells[iRowInsertEnd, iColInsertEnd]]);

                oResult.OpSucceeded = true;
            }
            catch (Exception e)
            {
                // The exception is logged and turned into the result rather than rethrown, so
                // callers must check OpSucceeded.
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " CopyCells: " + e.Message);
                oResult.ErrMsg = "CopyCells: Error while trying to copy cells. " + e.Message;
                oResult.OpSucceeded = false;
            }
            finally
            {
                // Runs on success and failure alike; if the exception came before oRange was
                // assigned, it is still null when passed here.
                ReleaseObject(oRange);
            }

            return oResult;
        }

        /// <summary>
        /// Delete row(s).
        /// </summary>
        /// <param name="myWS">Worksheet.</param>
        /// <param name="iRowDeleteStart">.</param>
        /// <param name="iRowDeleteEnd">.</param>
        /// <returns>Resultclass.</returns>
        public Result DeleteRow(Worksheet myWS, int iRowDeleteStart, int iRowDeleteEnd)
        {
            var oResult = new Result(false, string.Empty);
            Range oRange = null;

            try
            {
                myWS.Activate();    // Scheinbar wird auf einem noch nicht sichtbaren Tabellenblatt der Fehler
                                    // "Der Befehl kann auf einem gruppierten Arbeitsblatt nicht ausgeführt werden"
                                    // ausgelöst (vgl. Saga-Ticket 1-5UFDVH)
                oRange = myWS.Range[myWS.Cells[iRowDeleteStart, 1], myWS.Cells[iRowDeleteEnd, 1]].EntireRow;
                // The row block is taken through column 1 and widened with EntireRow, so rows 4 to
                // 6 remove the whole of rows 4, 5 and 6, and the rows below move up by three.
                oRange.Delete(XlDeleteShiftDirection.xlShiftUp);

                oResult.OpSucceeded = true;
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " DeleteRow: " + e.Message);
                oResult.ErrMsg = "DeleteRow: Error while trying to delete row. " + e.Message;
                oResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(oRange);
            }

            return oResult;
        }

        /// <summary>
        /// Delete column(s).
        /// </summary>
        /// <param name="myWS">.</param>
        /// <param name="iColDeleteStart">.</param>
        /// <param name="iColDeleteEnd">.</param>
        /// <returns>Resultclass.</returns>
        public Result DeleteColumn(Worksheet myWS, int iColDeleteStart, int iColDeleteEnd)
        {
            var oResult = new Result(false, string.Empty);
            Range oRange = null;

            try
            {
                myWS.Activate();    // Scheinbar wird auf einem noch nicht sichtbaren Tabellenblatt der Fehler
                                    // "Der Befehl kann auf einem gruppierten Arbeitsblatt nicht ausgeführt werden"
                                    // ausgelöst (vgl. Saga-Ticket 1-5UFDVH)
                oRange = myWS.Range[myWS.Cells[1, iColDeleteStart], myWS.Cells[1, iColDeleteEnd]].EntireColumn;
                // The block is built from row 1 and widened with EntireColumn, so columns 2 to 3
                // remove columns B and C, and the columns to the right move left by two.
                oRange.Delete(XlDeleteShiftDirection.xlShiftToLeft);

                oResult.OpSucceeded = true;
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " DeleteColumn: " + e.Message);
                oResult.ErrMsg = "DeleteColumn: Error while trying to delete column. " + e.Message;
                oResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(oRange);
            }

            return oResult;
        }

        /// <summary>
        /// Delete column(s).
        /// </summary>
        /// <param name="myWS">.</param>
        /// <param name="strColDeleteStart">.</param>
        /// <param name="strColDeleteEnd">.</param>
        /// <returns>Resultclass.</returns>
        public Result DeleteColumn(Worksheet myWS, string strColDeleteStart, string strColDeleteEnd)
        {
            Result oResult = new Result(false, string.Empty);
            Range oRange = null;

            try
            {
                myWS.Activate();    // Scheinbar wird auf einem noch nicht sichtbaren Tabellenblatt der Fehler
                                    // "Der Befehl kann auf einem gruppierten Arbeitsblatt nicht ausgeführt werden"
                                    // ausgelöst (vgl. Saga-Ticket 1-5UFDVH)
                oRange = myWS.Range[strColDeleteStart + "1", strColDeleteStart + "1"];
                // Appending 1 to the letters gives a single-cell address such as C1, whose Column
                // is 3; only the column number of that cell is used.
                int iColDeleteStart = oRange.Column;
                // The end letters are resolved the same way, so "C" to "E" becomes 3 to 5 and
                // deletes columns C, D and E.
                ReleaseObject(oRange);
                oRange = myWS.Range[strColDeleteEnd + "1", strColDeleteEnd + "1"];
                int iColDeleteEnd = oRange.Column;

                // oResult is replaced with the numeric overload's result, and that overload has
                // already logged any failure itself.
                oResult = DeleteColumn(myWS, iColDeleteStart, iColDeleteEnd);

                if (!oResult.OpSucceeded)
                {
                    // Throwing sends the failure into the catch below, so it is logged a second
                    // time and the message gets a second "DeleteColumn: Error while trying to
                    // delete column." prefix in front of the inner text.
                    throw new XLSException(oResult.ErrMsg);
                }
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " DeleteColumn: " + e.Message);
                oResult.ErrMsg = "DeleteColumn: Error while trying to delete column. " + e.Message;
                oResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(oRange);
            }

            return oResult;
        }

        /// <summary>
        /// Delete cells.
        /// </summary>
        /// <param name="myWS">.</param>
        /// <param name="iRowDelete">.</param>
        /// <param name="iColDelete">.</param>
        /// <param name="bShiftUp">.</param>
        /// <returns>Resultclass.</returns>
        public Result DeleteCells(Worksheet myWS, int iRowDelete, int iColDelete, bool bShiftUp)
        {
            // Passes the same row and the same column as both start and end, so the six-argument
            // overload gets a one-cell block; its result is returned unchanged.
            return DeleteCells(myWS, iRowDelete, iRowDelete, iColDelete, iColDelete, bShiftUp);
        }

        /// <summary>
        /// Delete cells.
        /// </summary>
        /// <param name="myWS">Worksheet.</param>
        /// <param name="iRowDelete">.</param>
        /// <param name="strColDelete">.</param>
        /// <param name="bShiftUp">.</param>
        /// <returns>Resultclass.</returns>
        public Result DeleteCells(Worksheet myWS, int iRowDelete, string strColDelete, bool bShiftUp)
        {
            Result oResult = new Result(false, string.Empty);
            Range oRange = null;

            try
            {
                myWS.Activate();    // Scheinbar wird auf einem noch nicht sichtbaren Tabellenblatt der Fehler
                                    // "Der Befehl kann auf einem gruppierten Arbeitsblatt nicht ausgeführt werden"
                                    // ausgelöst (vgl. Saga-Ticket 1-5UFDVH)
                oRange = myWS.Range[strColDelete + "1", strColDelete + "1"];
                // The column letters are resolved as in DeleteColumn; for example, "B" gives B1
                // and column 2, and the row of this helper cell plays no part.
                int iColDelete = oRange.Column;
                // bShiftUp is passed unchanged to the six-argument overload, which decides the
                // shift direction.
                oResult = DeleteCells(myWS, iRowDelete, iRowDelete, iColDelete, iColDelete, bShiftUp);

                if (!oResult.OpSucceeded)
                {
                    // As in the letter-based DeleteColumn, a failure from the inner call is
                    // rethrown, so it is logged again and returned with a second DeleteCells
                    // prefix.
                    throw new XLSException(oResult.ErrMsg);
                }
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " DeleteCells: " + e.Message);
                oResult.ErrMsg = "DeleteCells: Error while trying to delete cells. " + e.Message;
                oResult.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(oRange);
            }

            // On success this is the inner call's own result object; on failure it is that same
            // object with its message and flag overwritten, or the initial one if the exception
            // came before the inner call.
            return oResult;
        }
    }
}
