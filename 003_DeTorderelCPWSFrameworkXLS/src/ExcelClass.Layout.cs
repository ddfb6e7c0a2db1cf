/*
 * Applies layout settings to Excel worksheets through COM interop: column widths, row heights,
 * frozen panes, cell alignment and page header texts. Each public method catches its own
 * exceptions, logs them through LoggingService and returns a Result with a success flag and a
 * message instead of throwing. The overloads that take column letters turn each letter into a
 * column number by reading the Column property of a one-cell range in row 1. They then call the
 * numeric overload and throw its failure again, so their own handler logs it and wraps the
 * message. Most methods activate the worksheet first, and any range they obtain is handed to
 * ReleaseObject in finally.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;
using De.Torderel.CPWS.Framework.Utils;
using ADODB;

namespace De.Torderel.CPWS.Framework.XLS
{
	/// <summary>
	/// Provides methods to make some standardized changes to Excel worksheets.
	/// </summary>
	public partial class ExcelClass : IDisposable
	{
		/// <summary>
		/// Sets width for columns (start and end can be the same number)
		/// </summary>
		/// <param name="myWS"></param>
		/// <param name="iColStart"></param>
		/// <param name="iColEnd"></param>
		/// <param name="iWidthInPoints"></param>
		public Result SetColumnWidth(Excel.Worksheet myWS, int iColStart, int iColEnd, int iWidthInPoints)
		{
			// The result starts as failed with an empty message and becomes a success only after
			// the try block finishes, so any exception leaves the flag false.
			Result res = new Result(false, string.Empty);
			Excel.Range myRange = null;
			try
			{
				myWS.Activate();
				// The two row-1 cells mark the first and last column, and EntireColumn widens them
				// to full columns; for example, start 2 and end 4 covers columns B through D.
				myRange = myWS.Range[myWS.Cells[1, iColStart], myWS.Cells[1, iColEnd]].EntireColumn;
				myRange.ColumnWidth = iWidthInPoints;
				res.OpSucceeded = true;
			}
			catch (Exception exc)
			{
				LoggingService.Log(LogLevelEnum.ERROR, this.GetType().Name + " SetColumnWidth: " + exc.Message);
				res.ErrMsg = "SetColumnWidth: Error while trying to set columns width. " + exc.Message;
				res.OpSucceeded = false;
			}
			finally
			{
				// clean up
				ReleaseObject(myRange);
			}
			return res;
		}

		/// <summary>
		/// Sets width for columns (start and end can be the same)
		/// </summary>
		/// <param name="myWS"></param>
		/// <param name="strColStart"></param>
		/// <param name="strColEnd"></param>
		/// <param name="iWidthInPoints"></param>
		public Result SetColumnWidth(Excel.Worksheet myWS, string strColStart, string strColEnd, int iWidthInPoints)
		{
			// A failed delegated call replaces this Result with the inner one, so the catch below
			// rewrites that object's message.
			Result res = new Result(false, string.Empty);
			Excel.Range myRange = null;
			try
			{
				myWS.Activate();

				// A letter such as "C" becomes the address "C1", whose Column property is 3; two
				// letters work too, so "AA" yields 27.
				myRange = myWS.get_Range(strColStart + "1", strColStart + "1");
				int iColStart = myRange.Column;

				// The same variable is reused for the end column, so the start column's range is
				// released first and the end column's range in finally.
				ReleaseObject(myRange);
				myRange = myWS.get_Range(strColEnd + "1", strColEnd + "1");
				int iColEnd = myRange.Column;

				// The numeric overload logs its own failure and returns it instead of throwing.
				res = this.SetColumnWidth(myWS, iColStart, iColEnd, iWidthInPoints);
				// Throwing here sends an inner failure into the catch below, so it is logged a
				// second time and the caller gets the prefixed message built there.
				if (!res.OpSucceeded)
					throw new XLSException(res.ErrMsg);
			}
			catch (Exception exc)
			{
				LoggingService.Log(LogLevelEnum.ERROR, this.GetType().Name + " SetColumnWidth: " + exc.Message);
				res.ErrMsg = "SetColumnWidth: Error while trying to set columns width. " + exc.Message;
				res.OpSucceeded = false;
			}
			finally
			{
				// clean up
				ReleaseObject(myRange);
			}
			return res;
		}

		/// <summary>
		/// Sets height for rows (start and end can be the same)
		/// </summary>
		/// <param name="myWS"></param>
		/// <param name="iRowStart"></param>
		/// <param name="iRowEnd"></param>
		/// <param name="iHeightInPoints"></param>
		public Result SetRowHeight(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iHeightInPoints)
		{
			Result res = new Result(false, string.Empty);
			Excel.Range myRange = null;
			try
			{
				myWS.Activate();
				// The corners sit in column 1 and EntireRow widens them to full rows; for example,
				// rows 2 to 4 sets the height of those three rows.
				myRange = myWS.Range[myWS.Cells[iRowStart, 1], myWS.Cells[iRowEnd, 1]].EntireRow;
				myRange.RowHeight = iHeightInPoints;
				res.OpSucceeded = true;
			}
			catch (Exception exc)
			{
				LoggingService.Log(LogLevelEnum.ERROR, this.GetType().Name + " SetRowHeight: " + exc.Message);
				res.ErrMsg = "SetRowHeight: Error while trying to set rows height. " + exc.Message;
				res.OpSucceeded = false;
			}
			finally
			{
				// clean up
				ReleaseObject(myRange);
			}
			return res;
		}

		/// <summary>
		/// Freezes upper rows and left columns in an Excel window at the given position
		/// </summary>
		/// <param name="myWS"></param>
		/// <param name="iRowSplit"></param>
		/// <param name="iColSplit"></param>
		public Result FreezePanes(Excel.Worksheet myWS, int iRowSplit, int iColSplit)
		{
			Result res = new Result(false, string.Empty);
			try
			{
				// This works on the application's active window, not on the worksheet, so the
				// sheet is activated first to make its window the one that is split.
				myWS.Activate();
				myWS.Application.ActiveWindow.SplitColumn = iColSplit;
				// With SplitColumn 1 and SplitRow 2, column A and rows 1 to 2 stay fixed while the
				// rest scrolls.
				myWS.Application.ActiveWindow.SplitRow = iRowSplit;
				// The split positions are set before freezing so that the freeze uses them; no
				// range is acquired, so there is no finally block.
				myWS.Application.ActiveWindow.FreezePanes = true;
				res.OpSucceeded = true;
			}
			catch (Exception exc)
			{
				LoggingService.Log(LogLevelEnum.ERROR, this.GetType().Name + " FreezePanes: " + exc.Message);
				res.ErrMsg = "FreezePanes: Error while trying to freeze window. " + exc.Message;
				res.OpSucceeded = false;
			}
			return res;
		}

		/// <summary>
		/// Sets horizontal alignment to alignment for the given range (start and end can be the same)
		/// </summary>
		/// <param name="myWS"></param>
		/// <param name="iRowStart"></param>
		/// <param name="iRowEnd"></param>
		/// <param name="iColStart"></param>
		/// <param name="iColEnd"></param>
		/// <param name="alignment"></param>
		public Result SetHorizontalAlignment(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, Excel.XlHAlign alignment)
		{
			Result res = new Result(false, string.Empty);
			Excel.Range myRange = null;
			try
			{
				myWS.Activate();
				// The range is the rectangle between the two corner cells; for example, rows 2 to
				// 5 and columns 1 to 3 gives A2:C5.
				myRange = myWS.Range[myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]];
				myRange.HorizontalAlignment = alignment;
				res.OpSucceeded = true;
			}
			catch (Exception exc)
			{
				LoggingService.Log(LogLevelEnum.ERROR, this.GetType().Name + " SetHorizontalAlignment: " + exc.Message);
				res.ErrMsg = "SetHorizontalAlignment: Error while trying to set horizontal alignment. " + exc.Message;
				res.OpSucceeded = false;
			}
			finally
			{
				// clean up
				ReleaseObject(myRange);
			}
			return res;
		}

		/// <summary>
		/// Sets horizontal alignment to alignment for the given range (start and end can be the same)
		/// </summary>
		///	<param name="myWS"></param>
		/// <param name="iRowStart"></param>
		/// <param name="iRowEnd"></param>
		/// <param name="strColStart"></param>
		/// <param name="strColEnd"></param>
		/// <param name="alignment"></param>
		public Result SetHorizontalAlignment(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, Excel.XlHAlign alignment)
		{
			Result res = new Result(false, string.Empty);
			Excel.Range myRange = null;
			try
			{
				myWS.Activate();

				// The column letters are converted exactly as in the width overload, and the row
				// numbers pass through unchanged.
				myRange = myWS.get_Range(strColStart + "1", strColStart + "1");
				int iColStart = myRange.Column;

				ReleaseObject(myRange);
				myRange = myWS.get_Range(strColEnd + "1", strColEnd + "1");
				int iColEnd = myRange.Column;

				// The inner call logs its own failure, and the check below routes that failure
				// into this method's handler, which logs it again with this method's prefix.
				res = this.SetHorizontalAlignment(myWS, iRowStart, iRowEnd, iColStart, iColEnd, alignment);
				if (!res.OpSucceeded)
					throw new XLSException(res.ErrMsg);
			}
			catch (Exception exc)
			{
				LoggingService.Log(LogLevelEnum.ERROR, this.GetType().Name + " SetHorizontalAlignment: " + exc.Message);
				res.ErrMsg = "SetHorizontalAlignment: Error while trying to set horizontal alignment. " + exc.Message;
				res.OpSucceeded = false;
			}
			finally
			{
				// clean up
				ReleaseObject(myRange);
			}
			return res;
		}

		/// <summary>
		/// Sets vertical alignment to alignment for the given range (start and end can be the same)
		/// </summary>
		/// <param name="myWS"></param>
		/// <param name="iRowStart"></param>
		/// <param name="iRowEnd"></param>
		/// <param name="iColStart"></param>
		/// <param name="iColEnd"></param>
		/// <param name="alignment"></param>
		public Result SetVerticalAlignment(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, Excel.XlVAlign alignment)
		{
			Result res = new Result(false, string.Empty);
			Excel.Range myRange = null;
			try
			{
				myWS.Activate();
				// The rectangle is the same as in the horizontal alignment overload; only the
				// property set on it differs.
				myRange = myWS.Range[myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]];
				myRange.VerticalAlignment = alignment;
				res.OpSucceeded = true;
			}
			catch (Exception exc)
			{
				LoggingService.Log(LogLevelEnum.ERROR, this.GetType().Name + " SetVerticalAlignment: " + exc.Message);
				res.ErrMsg = "SetVerticalAlignment: Error while trying to set vertical alignment. " + exc.Message;
				res.OpSucceeded = false;
			}
			finally
			{
				// clean up
				ReleaseObject(myRange);
			}
			return res;
		}

		/// <summary>
		/// Sets vertical alignment to alignment for the given range (start and end can be the same)
		/// </summary>
		///	<param name="myWS"></param>
		/// <param name="iRowStart"></param>
		/// <param name="iRowEnd"></param>
		/// <param name="strColStart"></param>
		/// <param name="strColEnd"></param>
		/// <param name="alignment"></param>
		public Result SetVerticalAlignment(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, Excel.XlVAlign alignment)
		{
			Result res = new Result(false, string.Empty);
			Excel.Range myRange = null;
			try
			{
				myWS.Activate();

				// The letter is turned into a row-1 address, so "B" becomes "B1" and gives column
				// 2.
				myRange = myWS.get_Range(strColStart + "1", strColStart + "1");
				int iColStart = myRange.Column;

				ReleaseObject(myRange);
				myRange = myWS.get_Range(strColEnd + "1", strColEnd + "1");
				int iColEnd = myRange.Column;

				// Failure handling matches the horizontal overload: an inner failure is thrown
				// here and rewritten by the catch below.
				res = this.SetVerticalAlignment(myWS, iRowStart, iRowEnd, iColStart, iColEnd, alignment);
				if (!res.OpSucceeded)
					throw new XLSException(res.ErrMsg);
			}
			catch (Exception exc)
			{
				LoggingService.Log(LogLevelEnum.ERROR, this.GetType().Name + " SetVerticalAlignment: " + exc.Message);
				res.ErrMsg = "SetVerticalAlignment: Error while trying to set vertical alignment. " + exc.Message;
				res.OpSucceeded = false;
			}
			finally
			{
				// clean up
				ReleaseObject(myRange);
			}
			return res;
		}

		/// <summary>
		/// Puts the given text into the worksheets left header
		/// </summary>
		/// <param name="myWS"></param>
		/// <param name="strText">text for the left header</param>
		public Result SetHeaderTextLeft(Excel.Worksheet myWS, string strText)
		{
			Result res = new Result(false, string.Empty);
			try
			{
				myWS.Activate();
				// The text is assigned unchanged, so any header formatting codes it contains are
				// left for Excel to interpret.
				myWS.PageSetup.LeftHeader = strText;
				res.OpSucceeded = true;
			}
			catch (Exception exc)
			{
				LoggingService.Log(LogLevelEnum.ERROR, this.GetType().Name + " SetHeaderTextLeft: " + exc.Message);
				res.ErrMsg = "SetHeaderTextLeft: Error while trying to set Headertext Left. " + exc.Message;
				res.OpSucceeded = false;
			}
			return res;
		}

		/// <summary>
		/// Puts the given text into the worksheets center header
		/// </summary>
		/// <param name="myWS"></param>
		/// <param name="strText">text for the center header</param>
		public Result SetHeaderTextCenter(Excel.Worksheet myWS, string strText)
		{
			Result res = new Result(false, string.Empty);
			try
			{
				myWS.Activate();
				// The center header is set the same way as the left one.
				myWS.PageSetup.CenterHeader = strText;
				res.OpSucceeded = true;
			}
			catch (Exception exc)
			{
				LoggingService.Log(LogLevelEnum.ERROR, this.GetType().Name + " SetHeaderTextCenter: " + exc.Message);
				res.ErrMsg = "SetHeaderTextCenter: Error while trying to set Headertext Center. " + exc.Message;
				res.OpSucceeded = false;
			}
			return res;
		}

		/// <summary>
		/// Puts the given text into the worksheets right header
		/// </summary>
		/// <param name="myWS"></param>
		/// <param name="strText">text for the right header</param>
		public Result SetHeaderTextRight(Excel.Worksheet myWS, string strText)
		{
			Result res = new Result(false, string.Empty);
			try
			{
				myWS.Activate();
				// The right header is set the same way; each of the three header methods changes
				// only its own section, so the others keep their text.
				myWS.PageSetup.RightHeader = strText;
				res.OpSucceeded = true;
			}
			catch (Exception exc)
			{
				LoggingService.Log(LogLevelEnum.ERROR, this.GetType().Name + " SetHeaderTextRight: " + exc.Message);
				res.ErrMsg = "SetHeaderTextRight: Error while trying to set Headertext Right. " + exc.Message;
				res.OpSucceeded = false;
			}
			return res;
		}
	}
}
