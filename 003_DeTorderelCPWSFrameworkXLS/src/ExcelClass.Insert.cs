/*
 * Writes values into Excel worksheets through the Interop object model: string arrays, single
 * values, DataTable contents under a header row, cell notes, formulas copied over a block, SUM
 * formulas, and whole rows or columns. Every public method builds a Result that starts as failed
 * with an empty message, and sets OpSucceeded only when its try block runs to the end. On an
 * exception it logs the error and stores a prefixed message instead of throwing. Overloads that
 * take a column letter first turn it into a column number by reading Range.Column of a one-cell
 * address. They then call the numeric overload and rethrow its failure as an XLSException, so
 * their own catch adds a second prefix. Ranges obtained on the way are handed to ReleaseObject in
 * finally blocks, so this runs on both the success and the error path.
 */
using System;
using De.Torderel.CPWS.Framework.Utils;
using Microsoft.Office.Interop.Excel;

namespace De.Torderel.CPWS.Framework.XLS
{
	#region class ExcelClass
	public partial class ExcelClass : IDisposable
	{

		#region InsertData
		/// <summary>
		/// Fügt ein 2-dimensionales String-Array ein.
		/// Der Inhalt wird ab der angegebenen Start-Zelle in das Excel-Arbeitsblatt geschrieben.
		/// </summary>
		/// <param name="myWS">Excel 2003 Arbeitsblatt</param>
		/// <param name="myData">Mapping Objekt für die einzufügenden Werte</param>
		/// <param name="iRowStart">Start-Zeile, beginnend bei 1.</param>
		/// <param name="iColStart">Start-Spalte, beginn bei 1</param>
		/// <returns>DataReturnResult</returns>
		public Result InsertData(Microsoft.Office.Interop.Excel.Worksheet myWS, string[,] myData, int iRowStart, int iColStart)
		{
			Result result = new Result(false, string.Empty);
			Microsoft.Office.Interop.Excel.Range range = null;
			try
			{
				myWS.Activate();
				range = myWS.Cells[iRowStart, iColStart];
				// Cells is 1-based, so row 1, column 1 is A1. If either array dimension is zero,
				// nothing is written but the call still reports success. A null array throws here
				// and ends in the catch block.
				if (myData.GetLength(0) > 0 && myData.GetLength(1) > 0)
				{
					// Resize keeps the top-left corner and takes its rows from the first array
					// dimension and its columns from the second. For example, a 3x2 array at row
					// 5, column 2 fills B5:C7 with a single Value2 assignment.
					Microsoft.Office.Interop.Excel.Range cell = range;
					range = range.Resize[myData.GetLength(0), myData.GetLength(1)];
					ReleaseObject(cell);
					range.Value2 = myData;
				}
				result.OpSucceeded = true;
			}
			catch (Exception ex)
			{
				// The log line carries the class name, while the returned ErrMsg carries a fixed
				// prefix plus the exception text.
				Utils.LoggingService.Log(Utils.LogLevelEnum.ERROR, GetType().Name + " InsertData: " + ex.Message);
				result.ErrMsg = "InsertData: Error while trying to insert data from string array. " + ex.Message;
				result.OpSucceeded = false;
			}
			finally
			{
				ReleaseObject(range);
			}
			return result;
		}

		/// <summary>
		/// Für Kompatibilität. Erlaubt die Angabe der Start-Spalte als Spaltenbuchstabe.
		/// </summary>
		/// <param name="myWS"></param>
		/// <param name="myData"></param>
		/// <param name="iRowStart"></param>
		/// <param name="strColStart"></param>
		/// <returns></returns>
		[Obsolete("Nur für Kompatibilität. Typargument hat keine Wirkung. Besser InsertDataDirect verwenden.")]
		public Result InsertData(Worksheet myWS, string[,] myData, int iRowStart, string strColStart)
		{
			Result result = new Result(false, string.Empty);
			Range range = null;
			try
			{
				myWS.Activate();
				// Start and end are the same address, so this is one cell. For strColStart "C" and
				// iRowStart 7 the address is "C7" and Column yields 3. A letter Excel cannot parse
				// makes get_Range throw, and the error lands in this method's catch.
				range = myWS.get_Range(strColStart + iRowStart.ToString(), strColStart + iRowStart.ToString());
				int iColStart = range.Column;
				result = InsertData(myWS, myData, iRowStart, iColStart);
				// The numeric overload never throws, so its failure is turned into an exception
				// here. This catch then logs it again and wraps the message a second time, giving
				// "InsertData: Error ... InsertData: Error ..." followed by the original text.
				if (!result.OpSucceeded) { throw new XLSException(result.ErrMsg); }
			}
			catch (Exception ex)
			{
				Utils.LoggingService.Log(Utils.LogLevelEnum.ERROR, GetType().Name + " InsertData: " + ex.Message);
				result.ErrMsg = "InsertData: Error while trying to insert data from string array. " + ex.Message;
				result.OpSucceeded = false;
			}
			finally
			{
				ReleaseObject(range);
			}
			return result;
		}


		/// <summary>
		/// Für Kompatibilität. Erlaubt den Aufruf mit generischem Bezug statt mit Typargumenten.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="myWS">Excel 2003 Arbeitsblatt</param>
		/// <param name="myData">Typen T, die der Methode Insert</param>
		/// <param name="iRow">Zeile, beginnend bei 1</param>
		/// <param name="iCol">Spalte, beginnend bei 1</param>
		/// <returns></returns>
		[Obsolete("Nur für Kompatibilität. Typargument hat keine Wirkung. Besser InsertDataDirect verwenden.")]
		public Result InsertData<T>(Worksheet myWS, T myData, int iRow, int iCol)
		{
            // ToString runs outside any try block, so a null reference passed as myData throws
            // NullReferenceException to the caller instead of returning a failed Result. The cell
            // always receives the text form, so a double arrives as the string that ToString gives
            // under the current culture.
            return InsertDataDirect<string>(myWS, myData.ToString(), iRow, iCol);
		}

		/// <summary>
		/// Fügt unabhängig des Typen T den Wert in ein Feld im neuen Arbeitsblatt ein.
		/// </summary>
		/// <typeparam name="T">Identifiziert Datentypen wie z.B. int, string, double, ...</typeparam>
		/// <param name="myWS">Excel 2003 Arbeitsblatt</param>
		/// <param name="myData">Typen T, die der Methode Insert</param>
		/// <param name="iRow">Zeile, beginnend bei 1</param>
		/// <param name="iCol">Spalte, beginnend bei 1</param>
		/// <returns></returns>
		public Result InsertDataDirect<T>(Worksheet myWS, T myData, int iRow, int iCol)
		{
			Result result = new Result(false, string.Empty);
			try
			{
				myWS.Activate();
				// die folgende Zuweisung ist generisch und wird zur Laufzeit
				// des Programms an den spezifischen Datentypen gemäss T angepasst.
				myWS.Cells[iRow, iCol] = myData;
				result.OpSucceeded = true;
			}
			catch (Exception ex)
			{
				Utils.LoggingService.Log(Utils.LogLevelEnum.ERROR, GetType().Name + " InsertData<T>: " + ex.Message);
				result.ErrMsg = "InsertData: Error while trying to insert generic data. " + ex.Message;
				result.OpSucceeded = false;
			}
			return result;
		}
        /// <summary>
        /// Für Kompatibilität. Erlaubt Aufruf mit generischen Bezug statt Typargumenten.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="myWS"></param>
        /// <param name="myData"></param>
        /// <param name="iRow"></param>
        /// <param name="strCol"></param>
        /// <returns></returns>
		public Result InsertData<T>(Worksheet myWS, T myData, int iRow, string strCol)
		{
            // Does the same text conversion as the obsolete overload but resolves the column
            // through the letter-based InsertDataDirect. A null myData again throws before any
            // Result is built.
            return InsertDataDirect<string>(myWS, myData.ToString(), iRow, strCol);
        }

        /// <summary>
        /// Resolves the column letter to a number and delegates to the numeric InsertDataDirect,
        /// which keeps T and so writes the value with its own type rather than as text.
        /// </summary>
        public Result InsertDataDirect<T>(Worksheet myWS, T myData, int iRow, string strCol)
		{
			Result result = new Result(false, string.Empty);
			Range range = null;
			try
			{
				myWS.Activate();
				range = myWS.get_Range(strCol + iRow.ToString(), strCol + iRow.ToString());
				int iCol = range.Column;
				// The same T is passed on, so the cell receives the original value, not its string
				// form.
				result = InsertDataDirect<T>(myWS, myData, iRow, iCol);
				if (!result.OpSucceeded) { throw new XLSException(result.ErrMsg); }
			}
			catch (Exception ex)
			{
				string strMsg = GetType().Name + " InsertData<T>: " + ex.Message;
				// The inner numeric call has already logged its own failure, so this handler only
				// builds the message, which here includes the class name after the prefix.
				result.ErrMsg = "InsertData: Error while trying to insert generic data. " + strMsg;
				result.OpSucceeded = false;
			}
			finally
			{
				ReleaseObject(range);
			}
			return result;
		}

		/// <summary>
		/// Fügt das DataTable-Objekt in das angegebene Excel-Arbeitsblatt ein. 
		/// Dabei werden an der Zelle in 'Zeile (iRowStart), Spalte (iColStart)' 
		/// die Spaltenüberschriften aus dem DataTable und ab der darunterliegenden Zeile die eigentlichen Datenwerte eingefügt.
		/// </summary>
		/// <param name="myWS">Excel 2003 Arbeitsblatt</param>
		/// <param name="myData">DataTable mit Spaltenüberschriften/Datentypen</param>
		/// <param name="iRowStart">Start-Zeile, beginnend bei 1. Spaltenüberschriften.</param>
		/// <param name="iColStart">Start-Spalte, beginn bei 1. Spaltenüberschriften.</param>
		/// <returns>DataReturnResult</returns>
        public Result InsertDataWithColumnHeader(Worksheet myWS, System.Data.DataTable myData, int iRowStart, int iColStart)
		{
			Result result = new Result(false, string.Empty);
			// iCol moves one column to the right for each DataColumn. A table with columns Id,
			// Name and Price placed at row 2, column 1 gets its headers in A2, B2 and C2.
			int iCol = iColStart;
			try
			{
				myWS.Activate();
				foreach(System.Data.DataColumn c in myData.Columns)
				{
					myWS.Cells[iRowStart, iCol] = c.ColumnName;
					iCol++;
				}
				// Data starts one row below the headers and in the same start column, and is
				// written by the InsertData overload that takes a DataTable. Headers already
				// written stay on the sheet if this step fails.
				result = InsertData(myWS, myData, iRowStart + 1, iColStart);
				if (!result.OpSucceeded){ throw new XLSException(result.ErrMsg); }
			}
			catch (Exception ex)
			{
				Utils.LoggingService.Log(Utils.LogLevelEnum.ERROR, GetType().Name + " InsertDataWithColumnHeader: " + ex.Message);
				result.ErrMsg =  "InsertDataWithColumnHeader: Error while trying to insert data with column header from datatable. " + ex.Message;
				result.OpSucceeded = false;
			}
			return result;
		}

        /// <summary>
        /// Fügt das DataTable-Objekt in das angegebene Excel-Arbeitsblatt ein. 
        /// Dabei wird die Start-Spalte als Spaltenbuchstabe angegeben.
        /// In der Startzeile stehen die Spaltenüberschriften, darunter die
        /// Daten zeilenweise.
        /// </summary>
        /// <param name="myWS">Excel-Arbeitsblatt</param>
        /// <param name="myData">DataTable mit Spaltenüberschriften/Datentypen</param>
        /// <param name="iRowStart">Startzeile der Spaltenüberschrift.</param>
        /// <param name="strColStart">Startspalte der Spaltenüberschrift</param>
        /// <returns></returns>
		public Result InsertDataWithColumnHeader(Worksheet myWS, System.Data.DataTable myData, int iRowStart, string strColStart)
		{
			Result result = new Result(false,string.Empty);
			Range range = null;
			try
			{
				myWS.Activate();
				// Resolves, for example, "B" with iRowStart 4 to column 2. The numeric overload
				// then writes the headers in row 4 and the data from row 5 on.
				range = myWS.get_Range(strColStart + iRowStart.ToString(), strColStart+iRowStart.ToString());
				int iColStart = range.Column;
				result = InsertDataWithColumnHeader(myWS, myData, iRowStart, iColStart);
				if(!result.OpSucceeded){throw new XLSException(result.ErrMsg); }
			}
			catch(Exception ex)
			{
				Utils.LoggingService.Log(Utils.LogLevelEnum.ERROR, GetType().Name + " InsertDataWithColumnHeader: " + ex.Message);
				result.ErrMsg = "InsertDataWithColumnHeader: Error while trying to insert data with column header from datatable. " + ex.Message;
				result.OpSucceeded = false;
			}
			finally
			{
				ReleaseObject(range);
			}
			return result;
		}
		#endregion

		#region InsertComment
		/// <summary>
		/// Fügt einen Kommentar an der angegebenen Stelle ein.
		/// </summary>
		/// <param name="myWS">Excel 2003-Arbeitsblatt</param>
		/// <param name="strComment">Text des Kommentars.</param>
		/// <param name="iRow">Zeile.</param>
		/// <param name="iCol">Spalte.</param>
		/// <returns>DataReturnResult</returns>
		public Result InsertComment(Microsoft.Office.Interop.Excel.Worksheet myWS, string strComment, int iRow, int iCol)
		{
			Result result = new Result(false, string.Empty);
			Microsoft.Office.Interop.Excel.Range range = null;
			try
			{
				myWS.Activate();
				range = myWS.Cells[iRow, iCol];
				// Sets the note text of this single cell. The range is the one returned by Cells,
				// so only one cell is affected.
				range.NoteText(strComment);
				result.OpSucceeded = true;
			}
			catch(Exception ex)
			{
				Utils.LoggingService.Log(Utils.LogLevelEnum.ERROR, GetType().Name + " InsertComment: " + ex.Message);
				result.ErrMsg = "InsertComment: Error while trying to insert comment. " + ex.Message;
				result.OpSucceeded = false;
			}
			finally
			{
				ReleaseObject(range);
			}
			return result;
		}

	    public Result InsertComment(Microsoft.Office.Interop.Excel.Worksheet myWS, string strComment, int iRow, string strCol)
		{
			Result result = new Result(false, string.Empty);
			Microsoft.Office.Interop.Excel.Range range = null;
			try
			{
				myWS.Activate();
				// For strCol "D" and iRow 3 the address is "D3", which resolves to column 4 before
				// delegating.
				range = myWS.get_Range(strCol + iRow.ToString(), strCol + iRow.ToString());
				int iCol = range.Column;
				result = InsertComment(myWS, strComment, iRow, iCol);
				if(!result.OpSucceeded) { throw new XLSException(result.ErrMsg); }
			}
			catch(Exception ex)
			{
				Utils.LoggingService.Log(Utils.LogLevelEnum.ERROR, GetType().Name + " InsertComment: " + ex.Message);
				result.ErrMsg = "InsertComment: Error while trying to insert comment. " + ex.Message;
				result.OpSucceeded = false;
			}
			finally
			{
				ReleaseObject(range);
			}
			return result;
		}

		#endregion

		#region InsertFormula
		/// <summary>
		/// Fügt eine beliebige Formel im verlangten Bereich ein.
		/// </summary>
		/// <param name="myWS">Excel 2003-Arbeitsblatt</param>
		/// <param name="strFormula">Formel als Excel-Notation: "=Sum(A1:A4)"</param>
		/// <param name="iRowStart">Formel-Start-Zeile.</param>
		/// <param name="iRowEnd">Formel-End-Zeile</param>
		/// <param name="iColStart">Formel-Start-Spalte</param>
		/// <param name="iColEnd">Formel-End-Spalte</param>
		/// <returns>DataReturnResult</returns>
		public Result InsertFormula(Worksheet myWS, string strFormula, int iRowStart, int iRowEnd, int iColStart, int iColEnd)
		{
			Result result = new Result(false, string.Empty);
			Range myRange = null;
			Range myTargetRange = null;
			try
			{
				myWS.Activate();
				// Turns recalculation on for the sheet so the inserted formula shows a computed
				// value.
				myWS.EnableCalculation=true;
				myRange = myWS.Cells[iRowStart, iColStart];
				// The formula goes into the top-left cell only. The Formula property takes English
				// function names and A1 notation, so the string should look like "=SUM(A1:A4)".
				myRange.Formula = strFormula;
				myTargetRange = myWS.Cells[iRowStart,iColStart];
				// The block size uses absolute differences, and the block is anchored at the start
				// cell. For example, rows 2 to 4 and columns 3 to 3 give a 3x1 block, C2:C4.
				Range cell = myTargetRange;
				myTargetRange = myTargetRange.Resize[System.Math.Abs(iRowEnd - iRowStart) + 1, System.Math.Abs(iColEnd - iColStart) + 1];
				ReleaseObject(cell);
				// Copy pastes the formula cell over the whole block, including itself. Relative
				// references shift per cell, so "=A2*2" in C2 becomes "=A3*2" in C3 and "=A4*2" in
				// C4.
				myRange.Copy(myTargetRange);
				result.OpSucceeded = true;
			}
			catch(Exception ex)
			{
				Utils.LoggingService.Log(Utils.LogLevelEnum.ERROR, GetType().Name + " InsertFormula: " + ex.Message);
				result.ErrMsg = "InsertFormula: Error while trying to insert formula. " + ex.Message;
				result.OpSucceeded = false;
			}
			finally
			{
				ReleaseObject(myRange);
				ReleaseObject(myTargetRange);
			}
			return result;
		}

		/// <summary>
		/// Both column letters are looked up on the start row. Only the column number of each
		/// lookup is used, so the row chosen does not change the result.
		/// </summary>
		public Result InsertFormula(Worksheet myWS, string strFormula, int iRowStart, int iRowEnd, string strColStart, string strColEnd)
		{
			Result result = new Result(false, string.Empty);
			Range range = null;
			try
			{
				myWS.Activate();
				range = myWS.get_Range(strColStart + iRowStart.ToString(), strColStart + iRowStart.ToString());
				int iColStart = range.Column;
				ReleaseObject(range);
				range = myWS.get_Range(strColEnd + iRowStart.ToString(), strColEnd + iRowStart.ToString());
				int iColEnd = range.Column;
				result = InsertFormula(myWS, strFormula, iRowStart, iRowEnd, iColStart, iColEnd);
				if(!result.OpSucceeded) { throw new XLSException(result.ErrMsg); }
			}
			catch(Exception ex)
			{
				Utils.LoggingService.Log(Utils.LogLevelEnum.ERROR, GetType().Name + " InsertFormula: " + ex.Message);
				result.ErrMsg = "InsertFormula: Error while trying to insert formula. " + ex.Message;
				result.OpSucceeded = false;
			}
			finally
			{
				ReleaseObject(range);
			}
			return result;
		}
		#endregion

		#region InsertFormulaSum
		/// <summary>
		/// Fügt eine Summen-Formel im verlangten Bereich ein.
		/// Diese Formel funktioniert im Deutschen oder Englischen und/oder Wissenschafltichen.
		/// </summary>
		/// <param name="myWS">Excel 2003-Arbeitsblatt</param>
		/// <param name="iRowStartSum">Start-Zeile der Summierung</param>
		/// <param name="iRowEndSum">End-Zeile der Summierung</param>
		/// <param name="strColStartSum">Start-Spalte der Summierung</param>
		/// <param name="strColEndSum">End-Spalte der Summierung</param>
		/// <param name="iRowEnterSum">Zeile, wo die Summe hinter geschrieben wird</param>
		/// <param name="iColEnterSum">Spalte, wo die Summe hinter geschrieben wird</param>
		/// <param name="bGerman">Wird nicht ausgewertet.</param>
		/// <returns>DataReturnResult</returns>
		public Result InsertFormulaSum(Worksheet myWS, int iRowStartSum, int iRowEndSum, string strColStartSum, string strColEndSum, int iRowEnterSum, int iColEnterSum, bool bGerman)
		{
			string strFormula = "";
			// For rows 2 to 10 and columns "B" to "D" this builds "=Sum(B2:D10)". Because
			// Range.Formula reads English function names, the same text works whatever language
			// Excel runs in. The letters are copied into the formula unchanged, so they must be
			// valid column letters.
			strFormula = "=Sum("+strColStartSum+iRowStartSum.ToString()+":"+strColEndSum+iRowEndSum.ToString()+")";
			// Start and end of the target are the same cell, so InsertFormula works on a 1x1 block
			// and its copy step only pastes the cell onto itself.
			return InsertFormula(myWS, strFormula, iRowEnterSum, iRowEnterSum, iColEnterSum, iColEnterSum);
		}

		public Result InsertFormulaSum(Worksheet myWS, int iRowStartSum, int iRowEndSum, string strColStartSum, string strColEndSum, int iRowEnterSum, string strColEnterSum, bool bGerman)
		{
			Result result = new Result(false, string.Empty);
			Range range = null;
			try
			{
				myWS.Activate();
				// Row 1 is used only to turn the letter into a column number. The sum is still
				// written in row iRowEnterSum.
				range = myWS.get_Range(strColEnterSum + "1", strColEnterSum + "1");
				int iColEnterSum = range.Column;
				result = InsertFormulaSum(myWS, iRowStartSum, iRowEndSum, strColStartSum, strColEndSum, iRowEnterSum, iColEnterSum, bGerman);
				// A failure from the numeric overload, which has already logged it, is rethrown so
				// this catch logs it once more and adds its own prefix.
				if(!result.OpSucceeded) { throw new XLSException(result.ErrMsg); }
			}
			catch(Exception ex)
			{
				Utils.LoggingService.Log(Utils.LogLevelEnum.ERROR, GetType().Name + " InsertFormulaSum: " + ex.Message);
				result.ErrMsg = "InsertFormulaSum: Error while trying to insert sum formula. " + ex.Message;
				result.OpSucceeded = false;
			}
			finally
			{
				ReleaseObject(range);
			}
			return result;
		}
		#endregion

        #region InsertRow
        /// <summary>
        /// Fügt eine oder mehrere Zeilen relativ zu einer gegebenen Zeile ein,
        /// sowohl vor als auch nach der angegebenen Zeile.
        /// Dabei werden die bestehenden Zeilen nach unten (xlShiftDown) geschoben.
        /// </summary>
        /// <param name="myWS">Excel 2003-Arbeitsblatt</param>
        /// <param name="iRowStart">Zeile, vor oder nach der einzufügen ist. Die Zeilennumerierung beginnt bei 1.</param>
        /// <param name="iRowCount">Anzahl der einzufügenden Zeilen.</param>
        /// <param name="bBefore">Soll vor der defenierten Zeile eingefügt werden.</param>
        /// <returns></returns>
        public Result InsertRow(Worksheet myWS, int iRowStart, int iRowCount, bool bBefore)
		{
			Result result = new Result(false, string.Empty);
			int iRowNum;
			Range myRange = null;
			// With bBefore the insertion starts at iRowStart and that row moves down. Otherwise it
			// starts at the next row, so for iRowStart 5 the old row 5 stays in place and the old
			// row 6 is pushed down.
			if (bBefore) { iRowNum = iRowStart; }else{ iRowNum = iRowStart + 1; }
			try
			{
				myWS.Activate();
				// Both corner cells lie in column A. EntireRow widens the rectangle from row
				// iRowNum through row iRowNum + iRowCount - 1 to full sheet rows.
				myRange = myWS.get_Range(myWS.Cells[iRowNum, 1], myWS.Cells[iRowNum + iRowCount - 1, 1]).EntireRow;
				// Existing rows from iRowNum on move down by the height of the range, so any row
				// numbers the caller holds for content below that point are shifted afterwards.
				myRange.Insert(XlInsertShiftDirection.xlShiftDown, false);
				result.OpSucceeded = true;
			}
			catch(Exception ex)
			{
				Utils.LoggingService.Log(Utils.LogLevelEnum.ERROR, GetType().Name + " InsertRow: " + ex.Message);
				result.ErrMsg = "InsertRow: Error while trying to insert row. " + ex.Message;
				result.OpSucceeded = false;
			}
			finally
			{
				ReleaseObject(myRange);
			}
			return result;
		}
		#endregion

		#region InsertColumn
		/// <summary>
		/// Fügt eine oder mehrere Spalten relativ zu einer gegebenen Spalte ein,
		/// sowohl vor als auch nach der angegebenen Spalte.
		/// Dabei wird die Einfügung von links nach rechts (xlToRight) geschoben.
		/// </summary>
		/// <param name="myWS">Excel 2003-Arbeitsblatt</param>
		/// <param name="iColStart">Spalte, vor/nach der einzufügen ist. Die Spaltennumerierung beginnt bei 1</param>
		/// <param name="iColCount">Anzahl der einzufügenden Spalten.</param>
		/// <param name="bBefore">Soll vor der definierten Spalte eingefügt werden.</param>
		/// <returns>DataReturnResult</returns>
		public Result InsertColumn(Worksheet myWS, int iColStart, int iColCount, bool bBefore)
		{
			Result result = new Result(false, string.Empty);
			int iColNum;
			Range myRange = null;
			// With bBefore the insertion starts at iColStart and that column moves right.
			// Otherwise it starts at the next column, so for iColStart 2 column B stays and the
			// old column C is pushed right.
			if (bBefore) { iColNum = iColStart; }else{ iColNum = iColStart +1; }
			try
			{
				myWS.Activate();
				// Both corner cells lie in row 1. EntireColumn widens the rectangle from column
				// iColNum through column iColNum + iColCount - 1 to full sheet columns.
				myRange = myWS.get_Range(myWS.Cells[1,iColNum], myWS.Cells[1, iColNum + iColCount - 1]).EntireColumn;
				// Existing columns from iColNum on move right by the width of the range, so column
				// numbers or letters used later for content to the right refer to shifted
				// positions.
				myRange.Insert(XlInsertShiftDirection.xlShiftToRight, false);
				result.OpSucceeded = true;
			}
			catch(Exception ex)
			{
				Utils.LoggingService.Log(Utils.LogLevelEnum.ERROR, GetType().Name + " InsertColumn: " + ex.Message);
				result.ErrMsg = "InsertColumn: Error while trying to insert column. " + ex.Message;
				result.OpSucceeded = false;
			}
			finally
			{
				ReleaseObject(myRange);
			}
			return result;
		}
		#endregion
	}
    #endregion
}
