/*
 * Edits an open Excel worksheet through Interop: inserting columns, inserting a rectangular block
 * of cells, and copying whole rows onto other rows. The letter-based methods turn a column letter
 * into its 1-based column number by reading row 1 of that column, then hand off to the
 * number-based overloads. Every method activates the sheet first and catches all exceptions. It
 * logs them, reports the outcome in a Result object instead of throwing, and passes its Range
 * references to ReleaseObject in a finally block.
 */
using System;
using System.Runtime.CompilerServices;
using Excel = Microsoft.Office.Interop.Excel;
using De.Torderel.CPWS.Framework.Utils;

namespace De.Torderel.CPWS.Framework.XLS
{
  public partial class ExcelClass : IDisposable
  {
    /// <summary>
    /// Inserts new columns at specific location
    /// Example: InsertColumn( myWS, "B", 1, false)
    /// => Inserts 1 column after column "B", before column "C"
    /// </summary>
    /// <param name="myWS">Worksheet in which column should be inserted</param>
    /// <param name="strColStart">Column after or before the column to be inserted</param>
    /// <param name="iColCount">Number of columns to insert</param>
    /// <param name="bBefore">Inserts columns before the given column, if false, inserts after</param>
    /// <returns>Object holding success status of insert operation</returns>
    public Result InsertColumn(Excel.Worksheet myWS, string strColStart, int iColCount, bool bBefore)
    {
      // Starts as failed with an empty message; on the normal path it is replaced wholesale by the
      // Result of the numeric overload.
      Result result = new Result(false, string.Empty);

      Excel.Range cell = null;

      try
      {
        //Activate the worksheet
        myWS.Activate();

        //Define the cell after which to insert the column
        cell = myWS.get_Range(strColStart + "1", strColStart + "1");

        //Insert the columns by reusing the insert function which takes the column index of the defined cell
        result = this.InsertColumn(myWS, cell.Column, iColCount, bBefore);

        //Verify result, trow exception on false
        if (!result.OpSucceeded)
        {
          // Throwing here routes a reported failure into the catch below, so it is logged and the
          // message is prefixed, e.g. "InsertColumn: Erro while trying to insert column. "
          // followed by the inner ErrMsg.
          throw new XLSException(result.ErrMsg);
        }
      }
      catch (Exception ex)
      {
        
        LoggingService.Log(LogLevelEnum.FAULT, string.Format("{0} InsertColumn: {1}", this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name, ex.Message));
        // The catch overwrites ErrMsg, so an inner failure message ends up nested inside this
        // method's own prefix.
        result.ErrMsg = "InsertColumn: Erro while trying to insert column. " + ex.Message;
        result.OpSucceeded = false;

      }
      finally
      {
        // This runs on success and on failure; cell is still null if get_Range threw before
        // assignment.
        ReleaseObject(cell);
      }

      // Failures reach the caller only through OpSucceeded and ErrMsg, never as an exception from
      // the try block.
      return result;

    }

    /// <summary>
    /// Inserts new cells at specific location
    /// Example: InsertCells( myWS, 1, 3, 1, 2, false)
    /// => Inserts cells in rows 1-3, columns "A" (1) =&gt; "B" (2), shifts other cells right
    /// </summary>
    /// <param name="myWS">Worksheet in which columns of cells should be inserted</param>
    /// <param name="iRowStart">The first row to insert the cells in</param>
    /// <param name="iRowEnd">The last row to insert the cells in</param>
    /// <param name="iColStart">The first column to insert the cells in</param>
    /// <param name="iColEnd">The last column to insert the cells in</param>
    /// <param name="bShiftCellsDown">Shifts cells down if true, shifts cells right if false</param>
    /// <returns>Object holding success status of insert operation</returns>
    public Result InsertCells(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, bool bShiftCellsDown)
    {
      // OpSucceeded stays false unless Insert returns without throwing.
      Result result = new Result(false, string.Empty);

      Excel.XlInsertShiftDirection Shift;

      // Example: with bShiftCellsDown false, existing cells in the target block move right; with
      // true, they move down.
      if (bShiftCellsDown)
      {
        Shift = Excel.XlInsertShiftDirection.xlShiftDown;
      }
      else
      {
        Shift = Excel.XlInsertShiftDirection.xlShiftToRight;
      }

      Excel.Range xlCellsToInsert = null;

      // Cells is 1-based. For rows 1–3 and columns 1–2, the range is A1:B3, so six cells are
      // inserted and the former A1:B3 contents shift.
      try
      {
        //Activate the worksheet
        myWS.Activate();

        //Select cells to insert new cells before (start row/column, end row/column)
        xlCellsToInsert = myWS.Range[myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]];

        //Insert cells in defined Excel.Range, shifted in defined direction
        xlCellsToInsert.Insert(Shift, false);

        result.OpSucceeded = true;
      }
      catch (Exception ex)
      {
        LoggingService.Log(LogLevelEnum.FAULT, (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " InsertCells: " + ex.Message);
        result.ErrMsg = "InsertCells: Error while trying to insert cells. " + ex.Message;
        result.OpSucceeded = false;
      }
      finally
      {
        ReleaseObject(Shift);
        ReleaseObject(xlCellsToInsert);
      }

      return result;
    }

    /// <summary>
    /// Inserts new cells at specific location
    /// Example: InsertCells( myWS, 1, 3, "A", "B", false)
    /// => Inserts cells in rows 1-3, columns "A" =&gt; "B", shifts other cells right
    /// Calls: InsertCells(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, bool bShiftCellsDown)
    /// </summary>
    /// <param name="myWS">Worksheet in which columns of cells should be inserted</param>
    /// <param name="iRowStart">The first row to insert the cells in</param>
    /// <param name="iRowEnd">The last row to insert the cells in</param>
    /// <param name="strColStart">The first column to insert the cells in</param>
    /// <param name="strColEnd">The last column to insert the cells in</param>
    /// <param name="bShiftCellsDown">Shifts cells down if true, shifts cells right if false</param>
    /// <returns>Object holding success status of insert operation</returns>
    public Result InsertCells(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, bool bShiftCellsDown)
    {
      Result result = new Result(false, string.Empty);

      Excel.Range cell = null;

      // Failures here are logged, and ErrMsg is prefixed the same way as in the numeric overload.
      try
      {
        //Activate the worksheet
        myWS.Activate();

        //Determine the column indexes of the first and the last column
        cell = myWS.get_Range(strColStart + "1", strColStart + "1");
        // Column returns the 1-based index of the range, e.g. "B" gives "B1" and thus 2.
        var iColStart = cell.Column;
        // The same variable is reused for the end column, so the first Range is released before
        // and the second one in finally.
        ReleaseObject(cell);
        cell = myWS.get_Range(strColEnd + "1", strColEnd + "1");
        var iColEnd = cell.Column;

        // Example: "A" and "B" become 1 and 2, giving the same call as InsertCells(myWS, 1, 3, 1,
        // 2, false).
        result = this.InsertCells(myWS, iRowStart, iRowEnd, iColStart, iColEnd, bShiftCellsDown);

        //Verify result, trow exception on false
        if (!result.OpSucceeded)
        {
          // Routes a reported failure into the catch so it is logged like an exception.
          throw new XLSException(result.ErrMsg);
        }
      }
      catch (Exception ex)
      {
        LoggingService.Log(LogLevelEnum.FAULT, string.Format("{0} InsertCells: {1}", this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name, ex.Message));
        // A failure from the numeric overload therefore yields the "InsertCells: Error while
        // trying to insert cells. " prefix twice before the original message.
        result.ErrMsg = "InsertCells: Error while trying to insert cells. " + ex.Message;
        result.OpSucceeded = false;
      }
      finally
      {
        ReleaseObject(cell);
      }

      return result;
    }

    /// <summary>
    /// Copies a complete row including text format, sheet protections, markings, validations etc.
    /// </summary>
    /// <param name="myWS">Worksheet in which row should be copied</param>
    /// <param name="iRowCopyStart">Start row to be copied</param>
    /// <param name="iRowCopyEnd">End row to be copied</param>
    /// <param name="iRowInsert">The first row onto which the copied content is written</param>
    /// <returns>Object holding success status of insert operation</returns>
    public Result CopyRow(Excel.Worksheet myWS, int iRowCopyStart, int iRowCopyEnd, int iRowInsert)
    {
      Result result = new Result(false, string.Empty);

      Excel.Range xlCopyRows = null;

      // The destination height is derived with Math.Abs, so start and end may be given in either
      // order. Example: start 5, end 3, insert 10 gives source rows 3–5 and destination rows
      // 10–12, three rows each. Because EntireRow is used, every column of those rows is copied,
      // not only column A.
      try
      {
        //Activate the worksheet
        myWS.Activate();

        //Select the rows to be copied
        xlCopyRows = myWS.Range[myWS.Cells[iRowCopyStart, 1], myWS.Cells[iRowCopyEnd, 1]].EntireRow;

        //Copy defined rows onto the rows starting at the defined location
        xlCopyRows.Copy(myWS.Range[myWS.Cells[iRowInsert, 1], myWS.Cells[iRowInsert + Math.Abs(iRowCopyStart - iRowCopyEnd), 1]].EntireRow);

        // Only reached if Copy returned without throwing.
        result.OpSucceeded = true;
      }
      catch (Exception ex)
      {
        LoggingService.Log(LogLevelEnum.FAULT, (this.GetType().Name.Equals("String") ? this.ToString() : this.GetType().Name) + " CopyRow: " + ex.Message);
        result.ErrMsg = "CopyRow: Error while trying to copy row. " + ex.Message;
        result.OpSucceeded = false;
      }
      finally
      {
        // xlCopyRows stays null if building the source range failed, so null can be passed here.
        ReleaseObject(xlCopyRows);
      }

      return result;

    }
  }
}
