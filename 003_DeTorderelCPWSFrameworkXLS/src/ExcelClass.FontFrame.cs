/*
 * Formats a rectangular block of worksheet cells, setting its font name, size, bold, italic and
 * colour, its underline style, or one of its borders. Each operation has two forms. The index form
 * activates the sheet, builds the Range from the top-left and bottom-right Cells, and sets the
 * properties. The letter form turns column letters into column numbers and then calls the index
 * form. Every method returns a Result that starts as failed with an empty message, logs and
 * reports exceptions instead of rethrowing them, and passes its Range variable to ReleaseObject in
 * finally whether or not the call succeeded.
 */
using System;
using Microsoft.Office.Interop.Excel;
using System.Drawing;
using De.Torderel.CPWS.Framework.Utils;

namespace De.Torderel.CPWS.Framework.XLS
{
    public partial class ExcelClass : IDisposable
    {
        
        /// <summary>
        /// Sets fonts style of specified range of cells.
        /// </summary>
        public Result SetFont(Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, string strFontName, int iFontSize, bool bBold, bool bItalic, Color clColor)
        {
            // Result starts as failed, so any path that leaves the try before the success line
            // returns OpSucceeded false.
            Result rs = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range r = null;
            try
            {
                myWS.Activate();
                // Cells is indexed row first, then column, both counted from 1, so rows 2 to 4 and
                // columns 1 to 3 give the block A2:C4.
                r = myWS.get_Range(myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]);
                r.Font.Name = strFontName;
                r.Font.Size = iFontSize;
                r.Font.Bold = bBold;
                r.Font.Italic = bItalic;
                r.Font.Color = ColorTranslator.ToOle(clColor);

                rs.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                // The exception is logged with the class name and then reported only through
                // ErrMsg, so callers must check OpSucceeded because nothing is thrown to them.
                LoggingService.Log(LogLevelEnum.ERROR, GetType().Name + " SetFont: " + ex.Message);
                rs.ErrMsg = "SetFont: Error while trying to set font of data. " + ex.Message;
                rs.OpSucceeded = false;
            }
            finally
            {
                // This runs after success and after failure, and r is still null here if the
                // failure happened before the range was obtained.
                ReleaseObject(r);
            }
            return(rs);
        }

        /// <summary>
        /// Sets fonts style of specified range of cells addressed by columns names instead of indexes.
        /// </summary>
        public Result SetFont(Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, string strFontName, int iFontSize, bool bBold, bool bItalic, Color clColor)
        {
            Result rs = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range r = null;
            try
            {
                myWS.Activate();
                // Appending row 1 to the column letter makes a single-cell address, and giving the
                // same address as both corners asks for that one cell; for example, strColStart
                // "C" becomes "C1".
                object[] args = { strColStart + "1", strColStart + "1"};
                // Range is read late-bound through InvokeMember as a property getter with the two
                // address arguments.
                r = (Microsoft.Office.Interop.Excel.Range)myWS.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, myWS, args);
                // Only the column number of the resolved cell is kept, so "C1" yields 3; the row 1
                // exists just to make the address valid.
                int iColStart = r.Column;
                args[0] = strColEnd + "1"; ;
                args[1] = strColEnd + "1"; ;
                ReleaseObject(r);
                r = (Microsoft.Office.Interop.Excel.Range)myWS.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, myWS, args);
                int iColEnd = r.Column;
                // The index overload does the actual formatting, and its Result replaces rs.
                rs = SetFont(myWS, iRowStart, iRowEnd, iColStart, iColEnd, strFontName, iFontSize, bBold, bItalic, clColor);
                // A failure inside the index overload has already been logged there; rethrowing it
                // sends it through this catch, so it is logged again and ErrMsg is rebuilt with
                // this method's prefix in front of the exception message.
                if (!rs.OpSucceeded) throw new XLSException(rs.ErrMsg);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.ERROR, GetType().Name + " SetFont: " + ex.Message);
                rs.ErrMsg = "SetFont: Error while trying to set font of data. " + ex.Message;
                rs.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(r);
            }
            return (rs);
        }

        /// <summary>
        /// Make underline text.
        /// </summary>
        public Result SetFontUnderline(Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, XlUnderlineStyle xlStyle)
        {
            Result rs = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range r = null;
            try
            {
                myWS.Activate();
                // The block is built from its two corner cells, the same way as in SetFont.
                r = myWS.get_Range(myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]);
                // The underline style applies to the font of every cell in the block.
                r.Font.Underline = xlStyle;
                rs.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.ERROR, GetType().Name + " SetFontUnderline: " + ex.Message);
                rs.ErrMsg = "SetFontUnderline: Error while trying to underline data. " + ex.Message;
                rs.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(r);
            }
            return (rs);
        }

        /// <summary>
        /// Make underline text. Columns names are used instead of indexes.  
        /// </summary>
        public Result SetFontUnderline(Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, XlUnderlineStyle xlStyle)
        {
            Result rs = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range r = null;
           try
            {
                myWS.Activate();
                // Column letters are resolved to numbers through a one-cell address in row 1, as
                // in the letter form of SetFont.
                object[] args = { strColStart + "1", strColStart + "1" };
                r = (Microsoft.Office.Interop.Excel.Range)myWS.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, myWS, args);
                int iColStart = r.Column;
                args[0] = strColEnd + "1"; ;
                args[1] = strColEnd + "1"; ;
                ReleaseObject(r);
                r = (Microsoft.Office.Interop.Excel.Range)myWS.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, myWS, args);
                int iColEnd = r.Column;
                // The index overload applies the underline; a failed Result is rethrown below so
                // this method logs it under its own name.
                rs = SetFontUnderline(myWS, iRowStart, iRowEnd, iColStart, iColEnd, xlStyle);
                if (!rs.OpSucceeded) throw new XLSException(rs.ErrMsg);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.ERROR, GetType().Name + " SetFontUnderline: " + ex.Message);
                rs.ErrMsg = "SetFontUnderline: Error while trying to underline data. " + ex.Message;
                rs.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(r);
            }
            return (rs);
        }

        /// <summary>
        /// Set a frame to specified rows and columns.
        /// </summary>
        public Result SetFrame(Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, XlBordersIndex xlBorder, Color clLineColor, XlLineStyle xlStyle, XlBorderWeight xlWeight)
        {
            Result rs = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range r = null;
           try
            {
                myWS.Activate();
                r = myWS.get_Range(myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]);
                // xlBorder selects which border of the block is changed, and the colour, line
                // style and weight below are all set on that same border.
                r.Borders[xlBorder].Color = ColorTranslator.ToOle(clLineColor);
                // The range is fetched again before each border property from the same corner
                // cells, so all three settings land on the same block.
                ReleaseObject(r);
                r = myWS.get_Range(myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]);
                r.Borders[xlBorder].LineStyle = xlStyle;
                ReleaseObject(r);
                r = myWS.get_Range(myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]);
                r.Borders[xlBorder].Weight = xlWeight;

                rs.OpSucceeded = true;
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.ERROR, GetType().Name + " SetFrame: " + ex.Message);
                rs.ErrMsg = "SetFrame: Error while trying to set frame. " + ex.Message;
                rs.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(r);
            }
            return (rs);
        }

        /// <summary>
        /// Set a frame to specified rows and columns. Columns names are used instead of indexes.
        /// </summary>
        public Result SetFrame(Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, XlBordersIndex xlBorder, Color clLineColor, XlLineStyle xlStyle, XlBorderWeight xlWeight)
        {
            Result rs = new Result(false, string.Empty);
            Microsoft.Office.Interop.Excel.Range r = null;
           try
            {
                myWS.Activate();
                object[] args = { strColStart + "1", strColStart + "1" };
                // Same late-bound Range lookup as in the other letter forms, turning
                // "strColStart1" into a column number.
                r = (Microsoft.Office.Interop.Excel.Range)myWS.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, myWS, args);
                int iColStart = r.Column;
                args[0] = strColEnd + "1"; ;
                args[1] = strColEnd + "1"; ;
                ReleaseObject(r);
                r = (Microsoft.Office.Interop.Excel.Range)myWS.GetType().InvokeMember("Range", System.Reflection.BindingFlags.GetProperty, null, myWS, args);
                int iColEnd = r.Column;
                // The index overload draws the border; if it fails, the exception below routes the
                // failure through this method's logging and message.
                rs = SetFrame(myWS, iRowStart, iRowEnd, iColStart, iColEnd, xlBorder, clLineColor, xlStyle, xlWeight);
                if (!rs.OpSucceeded) throw new XLSException(rs.ErrMsg);
            }
            catch (Exception ex)
            {
                LoggingService.Log(LogLevelEnum.ERROR, GetType().Name + " SetFrame: " + ex.Message);
                rs.ErrMsg = "SetFrame: Error while trying to set frame. " + ex.Message;
                rs.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(r);
            }
            return (rs);
        }
        
    }
}
