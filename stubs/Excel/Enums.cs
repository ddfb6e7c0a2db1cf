/*
 * Stand-in for the Excel interop assembly (Microsoft.Office.Interop.Excel): the enumerations that
 * the callers name, with Excel's numeric values.
 */
namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// Only a subset of Excel's XlFileFormat members is declared here; Excel defines many more file
	/// formats.
	/// </summary>
	public enum XlFileFormat
	{
		xlCSV = 6, xlWorkbookNormal = -4143, xlExcel9795 = 43, xlXMLSpreadsheet = 46,
		xlOpenXMLWorkbook = 51, xlWorkbookDefault = 51, xlExcel8 = 56
	}
	public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }
	public enum XlWindowState { xlMaximized = -4137, xlMinimized = -4140, xlNormal = -4143 }
	public enum XlInsertShiftDirection { xlShiftDown = -4121, xlShiftToRight = -4161 }
	public enum XlDeleteShiftDirection { xlShiftUp = -4162, xlShiftToLeft = -4159 }
	/// <summary>
	/// Only the default member is declared here; Excel's enumeration also has two XML members.
	/// </summary>
	public enum XlRangeValueDataType { xlRangeValueDefault = 10 }
	public enum XlUnderlineStyle
	{
		xlUnderlineStyleNone = -4142, xlUnderlineStyleSingle = 2, xlUnderlineStyleDouble = -4119,
		xlUnderlineStyleSingleAccounting = 4, xlUnderlineStyleDoubleAccounting = 5
	}
	public enum XlBordersIndex
	{
		xlDiagonalDown = 5, xlDiagonalUp = 6, xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10,
		xlInsideVertical = 11, xlInsideHorizontal = 12
	}
	public enum XlLineStyle
	{
		xlContinuous = 1, xlDash = -4115, xlDashDot = 4, xlDashDotDot = 5, xlDot = -4118, xlDouble = -4119,
		xlSlantDashDot = 13, xlLineStyleNone = -4142
	}
	public enum XlBorderWeight { xlHairline = 1, xlThin = 2, xlMedium = -4138, xlThick = 4 }
	public enum XlHAlign
	{
		xlHAlignCenter = -4108, xlHAlignCenterAcrossSelection = 7, xlHAlignDistributed = -4117, xlHAlignFill = 5,
		xlHAlignGeneral = 1, xlHAlignJustify = -4130, xlHAlignLeft = -4131, xlHAlignRight = -4152
	}
	public enum XlVAlign { xlVAlignBottom = -4107, xlVAlignCenter = -4108, xlVAlignDistributed = -4117, xlVAlignJustify = -4130, xlVAlignTop = -4160 }
}
