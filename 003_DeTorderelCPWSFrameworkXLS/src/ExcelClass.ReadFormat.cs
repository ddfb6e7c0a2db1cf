/*
 * Reads worksheet contents and sets cell formats through Excel interop and the Jet/ACE OLE DB
 * providers. There are two ways to read. GetUsedRangeData copies the live sheet's used range into
 * a zero-based string grid. GetSheetData and GetFileData query the file on disk with SQL, first
 * through Jet 4.0 and, if any step throws, again through ACE 12.0. Every formatting call ends in
 * one of two workers: FormatUserDefined applies a local number-format pattern and
 * SetBackgroundColor fills cells; the overloads that take column letters turn them into Excel's
 * 1-based column numbers and delegate. The euro, decimal and percent patterns follow the decimal
 * separator of the shared _excelCulture field, and each interop method activates the sheet, logs
 * failures and passes its Range to ReleaseObject in a finally block.
 */
using System;
using System.Data;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.OleDb;
using System.IO;
using System.Text;

using De.Torderel.CPWS.Framework.Utils;
using WinFormRes = System.Resources;


namespace De.Torderel.CPWS.Framework.XLS
{
    /// <summary>
    ///		Zentrale Klasse für sämtlicher Excel-Funktionen
    /// </summary>
    public partial class ExcelClass : IDisposable
    {
        /// <summary>
        ///     Gibt den gesamten verwendeten Excel-Bereich als unformatierte string-Werte zurück
        /// </summary>
        /// <remarks>Wichtig: Die erste Zelle entspricht Index [0, 0]</remarks>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <returns>Gibt den gesamten verwendeten Excel-Bereich als unformatierte string-Werte zurück</returns>
        public string[,] GetUsedRangeData(Excel.Worksheet myWS)
        {
            // Declared outside the try so the finally block can pass it to ReleaseObject even when
            // reading fails partway.
            Excel.Range range = null;
            try
            {
                myWS.Activate();

                range = myWS.UsedRange;

                // With xlRangeValueDefault Excel returns raw cell values (numbers, dates,
                // booleans, strings) in a 1-based two-dimensional array, not the displayed text.
                // ToString below therefore yields .NET's text for each type, not Excel's formatted
                // display.
                object value = range.get_Value(Excel.XlRangeValueDataType.xlRangeValueDefault);
                object[,] data = value as object[,];
                // A one-cell used range, also that of an empty sheet, comes back as the bare
                // value, so it is put into a 1-based array of one cell.
                if (data == null)
                {
                    data = (object[,])Array.CreateInstance(typeof(object), new[] { 1, 1 }, new[] { 1, 1 });
                    data[1, 1] = value;
                }
                // The grid has the used range's row and column counts. A used range starting at C3
                // still puts C3 at [0, 0], so indexes are relative to the range, not the sheet.
                string[,] stringData = new string[data.GetLength(0), data.GetLength(1)];

                for (int iRow = 0; iRow < data.GetLength(0); iRow++)
                {
                    for (int iCol = 0; iCol < data.GetLength(1); iCol++)
                    {
                        // Excel liefert das Werte-Array 1-basiert, stringData wird dagegen 0-basiert befuellt.
                        stringData[iRow, iCol] = data[iRow + 1, iCol + 1] == null ? "" : data[iRow + 1, iCol + 1].ToString();
                    }
                }
                return stringData;
            }
            catch (Exception e)
            {
                // Logs with the type name as prefix, then rethrows as XLSException carrying only
                // the message. Callers lose the original exception type and stack.
                LoggingService.Log(LogLevelEnum.ERROR, GetType().Name.Equals("String") ? ToString() + " GetUsedRangeData: " + e.Message : GetType().Name + " GetUsedRangeData: " + e.Message);
                throw new XLSException(e.Message);
            }
            finally
            {
                // Runs on success and on failure, after the return value has been built.
                ReleaseObject(range);
            }
        }

        /// <summary>
        ///     Gibt den gesamten verwendeten Excel-Bereich als ein DataTable zurück (Headers werden als Datenzeile behandelt.)
        /// </summary>
        /// <param name="strInputFile">Excel-Datei, von wo die Daten zu importieren sind</param>
        /// <param name="strSheetName">Blatt-Name, von wo die Daten zu importieren sind</param>
        /// <param name="strPassword">Passwort zum Öffnen der Exceldatei</param>
        /// <returns>DataTable-Objekt</returns>
        public DataTable GetSheetData(string strInputFile, string strSheetName, string strPassword)
        {
            DataSet ds = null;
            OleDbConnection sqlConn = new OleDbConnection();
            Excel.Workbook myWB = null;
            // Jet 4.0 string for the older binary format. The quote characters built from code 34
            // wrap Extended Properties because its value contains semicolons. HDR=No makes the
            // first sheet row an ordinary data row with generic column names (F1, F2, ...), and
            // IMEX=1 asks the driver to read mixed-type columns as text.
            string strMSExcel97 = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strInputFile + ";" + "Extended Properties=" + char.ConvertFromUtf32(34) + "Excel 8.0;HDR=No;IMEX=1" + char.ConvertFromUtf32(34);
            // Same options through the ACE 12.0 provider, used only after the Jet attempt has
            // thrown.
            string strMSExcel20Plus = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + strInputFile + ";" + "Extended Properties=" + char.ConvertFromUtf32(34) + "Excel 12.0;HDR=No;IMEX=1" + char.ConvertFromUtf32(34);

            // A missing file returns null without logging and without opening Excel, so callers
            // must treat null as nothing read.
            if (File.Exists(strInputFile))
            {
                try
                {

                    // The workbook is opened through interop with the password before any OLE DB
                    // query runs. A null workbook ends the call with null, and the finally block
                    // still runs.
                    myWB = OpenWorkbook(strInputFile, strPassword, false);

                    if (myWB == null)
                    {
                        return null;
                    }
                    else
                    {
                        // Blattnamen duerfen kein ']' enthalten; so kann der Name den Bezeichner nicht verlassen.
                        string strSafeSheetName = (strSheetName ?? string.Empty).Replace("]", string.Empty);

                        try
                        {
                            // First attempt. Any exception from Open, the adapter or Fill, such as
                            // a missing provider or a file format Jet cannot read, drops into the
                            // catch below and retries with ACE.
                            sqlConn.ConnectionString = strMSExcel97;
                            sqlConn.Open();
                            // A worksheet is addressed as its name plus "$" in brackets, so a
                            // sheet "Data" is queried as SELECT * FROM [Data$].
                            OleDbDataAdapter objXL = new OleDbDataAdapter("SELECT * FROM [" + strSafeSheetName + "$]", sqlConn);
                            ds = new DataSet();
                            objXL.Fill(ds);

                            // One SELECT fills one table, so only Tables[0] is ever returned; the
                            // null branch covers a DataSet that ends up without tables.
                            if (ds.Tables.Count > 0)
                            {
                                return ds.Tables[0];
                            }
                            else
                                return null;
                        }
                        catch
                        {
                            // The retry gets a fresh connection object, after the Jet one is closed.
                            // An exception here, in Open or in Fill, is not caught by this block and
                            // goes to the outer catch.
                            sqlConn.Close();
                            sqlConn = new OleDbConnection();

                            sqlConn.ConnectionString = strMSExcel20Plus;
                            sqlConn.Open();
                            OleDbDataAdapter objXL = new OleDbDataAdapter("SELECT * FROM [" + strSafeSheetName + "$]", sqlConn);
                            ds = new DataSet();
                            objXL.Fill(ds);

                            if (ds.Tables.Count > 0)
                            {
                                return ds.Tables[0];
                            }
                            else
                                return null;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Collects failures from both provider attempts and from OpenWorkbook. They
                    // are logged and rethrown as a plain Exception with a prefixed message, not as
                    // the XLSException used elsewhere in this class.
                    LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " GetSheetData: " + e.Message);
                    throw new Exception("GetSheetData: Error while data of specified sheet. " + e.Message);
                }
                finally
                {
                    // Also runs after every return inside the try, so the connection and the
                    // workbook are closed, the workbook without saving, whether the read
                    // succeeded, returned null or failed.
                    sqlConn.Close();
                    if (myWB != null)
                    {
                        myWB.Close(false, false, System.Reflection.Missing.Value);
                    }

                    // Reached even when myWB is still null because the file existed but opening
                    // returned null.
                    ReleaseObject(myWB);
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Liest Daten aus einer Excel-Datei aus und stellt diese als OLE-Tabelle dar.
        /// </summary>
        /// <param name="strFilePath">Dateipfad der Excel-Datei</param>
        /// <param name="bHeaders">true wenn die Datei Werte in der ersten Zeile enthält</param>
        /// <returns>DataSet Objekt</returns>
        public DataSet GetFileData(string strFilePath, bool bHeaders)
        {
            DataSet dsImport = null;
            OleDbConnection objConn = new OleDbConnection();
            // Base strings without Extended Properties; the header flag decides below whether
            // HDR=Yes or HDR=No is appended.
            string strMSExcel97 = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strFilePath + ";";
            string strMSExcel20Plus = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + strFilePath + ";";

            try
            {
                // Everything from Open to the last Fill sits in this try. A failure on any sheet
                // throws away what was already read, and the whole file is read again through ACE
                // into a new DataSet.
                try
                {
                    /* MSExcel97 */
                    if (bHeaders)
                        objConn.ConnectionString = strMSExcel97 + "Extended Properties=" + char.ConvertFromUtf32(34) + "Excel 8.0;HDR=Yes;IMEX=1" + char.ConvertFromUtf32(34);
                    else
                        objConn.ConnectionString = strMSExcel97 + "Extended Properties=" + char.ConvertFromUtf32(34) + "Excel 8.0;HDR=No;IMEX=1" + char.ConvertFromUtf32(34);
                    objConn.Open();

                    dsImport = new DataSet();
                    // The restriction array filters the fourth schema column, TABLE_TYPE, to
                    // "TABLE". The Excel provider lists both worksheets and named ranges under
                    // that type, so the loop below still has to tell them apart.
                    DataTable dtExcelSchema = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });

                    foreach (DataRow dr in dtExcelSchema.Rows)
                    {
                        string strTableName = dr["Table_Name"].ToString();

                        // The comparison goes through ToLower, so that entry is skipped in any
                        // casing.
                        if (strTableName.ToLower() != "__goal_metadata$")
                        {
                            // Keeps only worksheet entries. Plain names end in "$" (Sheet1$), and
                            // names that need quoting end in "$'" ('My Sheet$'). Named ranges such
                            // as Totals have no trailing "$" and are skipped. Both tests use the
                            // first "$" found in the name.
                            if ((strTableName.IndexOf("$'") == strTableName.Length - 2) || (strTableName.IndexOf("$") == strTableName.Length - 1))
                            {
                                // Removes the provider's quoting but keeps real apostrophes.
                                // Doubled quotes are parked in a placeholder, the remaining single
                                // quotes are dropped, then the placeholder becomes one apostrophe.
                                // Example: 'Bob''s Sheet$' becomes 'Bob%123XYZ%s Sheet$', then
                                // Bob%123XYZ%s Sheet$, then Bob's Sheet$.
                                strTableName = strTableName.Replace("''", "%123XYZ%").Replace("'", "").Replace("%123XYZ%", "'");

                                string strCmdSel = "SELECT * FROM [" + strTableName + "]";
                                OleDbDataAdapter objXL = new OleDbDataAdapter(strCmdSel, objConn);
                                // Each sheet gets its own DataTable named after the unquoted name
                                // including the trailing "$", e.g. dsImport.Tables["Bob's
                                // Sheet$"].
                                objXL.Fill(dsImport, strTableName);
                            }
                        }
                    }
                }
                catch
                {
                    /* MSExcel20Plus */

                    objConn.Close();
                    objConn = new OleDbConnection();

                    // The ACE retry repeats the same header choice and the same sheet loop. Any
                    // failure here reaches the outer catch.
                    if (bHeaders)
                        objConn.ConnectionString = strMSExcel20Plus + "Extended Properties=" + char.ConvertFromUtf32(34) + "Excel 12.0;HDR=Yes;IMEX=1" + char.ConvertFromUtf32(34);
                    else
                        objConn.ConnectionString = strMSExcel20Plus + "Extended Properties=" + char.ConvertFromUtf32(34) + "Excel 12.0;HDR=No;IMEX=1" + char.ConvertFromUtf32(34);
                    objConn.Open();

                    dsImport = new DataSet();
                    DataTable dtExcelSchema = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });

                    foreach (DataRow dr in dtExcelSchema.Rows)
                    {
                        string strTableName = dr["Table_Name"].ToString();

                        if (strTableName.ToLower() != "__goal_metadata$")
                        {
                            // Same filter and unquoting as in the Jet loop; both loops must be
                            // changed together or the two providers will return differently named
                            // tables.
                            if ((strTableName.IndexOf("$'") == strTableName.Length - 2) || (strTableName.IndexOf("$") == strTableName.Length - 1))
                            {
                                strTableName = strTableName.Replace("''", "%123XYZ%").Replace("'", "").Replace("%123XYZ%", "'");

                                string strCmdSel = "SELECT * FROM [" + strTableName + "]";
                                OleDbDataAdapter objXL = new OleDbDataAdapter(strCmdSel, objConn);
                                objXL.Fill(dsImport, strTableName);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Logged, then rethrown as XLSException with only the message.
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " GetFileData: " + e.Message);
                throw new XLSException(e.Message);
            }
            finally
            {
                // Closes whichever connection the variable holds at this point, which after a
                // fallback is the ACE one; the Jet one was closed before the retry.
                objConn.Close();
            }

            // Reached only after one attempt has read every sheet. The DataSet may be empty when
            // the file lists no worksheet tables.
            return dsImport;
        }

        /// <summary>
        ///    Gibt eine Column-Index in Excel-Struktur (Column-Buchstaben) zurück.
        /// </summary>
        /// <param name="nColumnIndex">Column-Index (z. B. 26)</param>
        /// <returns>Column-Buchstaben (z. B. AA)</returns>
        public string GetColumnName(int nColumnIndex)
        {
            // Logged on every call, including each recursive one.
            LoggingService.Log(LogLevelEnum.DEBUG, "Excel Struktur Form: Index <==> Column.");
            StringBuilder stbBuilder = new StringBuilder();

            // n keeps the original index because nColumnIndex is overwritten for the recursive
            // prefix.
            int n = nColumnIndex;

            // Indexes are zero-based: 0 is "A", 25 is "Z". Above 25 the leading letters come from
            // a recursive call on (index / 26) - 1, where the minus one keeps the prefix
            // zero-based too. Example 26: 26/26-1 = 0 gives "A", then 26 % 26 = 0 adds "A", giving
            // "AA". Example 702: 702/26-1 = 26 recurses to "AA", then 702 % 26 = 0 adds "A",
            // giving "AAA".
            if (nColumnIndex > 25)
            {
                nColumnIndex = (nColumnIndex / 26) - 1;
                stbBuilder.Append(this.GetColumnName(nColumnIndex));
            }

            // The last letter comes from the remainder: 27 % 26 = 1 adds "B", so 27 becomes "AB".
            stbBuilder.Append((char)('A' + (n % 26)));

            return stbBuilder.ToString();
        }

        /// <summary>
        ///    Gibt eine Column-Buchstaben in Excel-Struktur (Column-Index) zurück.
        /// </summary>
        /// <param name="strColumnName">Column-Name (z. B, AA)</param>
        /// <returns>Column-Index (z. B, 26)</returns>
        public int GetColumnIndex(string strColumnName)
        {
            LoggingService.Log(LogLevelEnum.DEBUG, "Excel Struktur Form: Column <==> Index.");
            // Expects upper-case letters only. 65 is the code of 'A', so "A" gives 0 and results
            // are zero-based like GetColumnName's input. An empty string throws
            // IndexOutOfRangeException here.
            int index = strColumnName[0] - 65;
            bool first = true;

            // Each pass folds in the letter at position 1, then shortens the string by one, so the
            // loop ends when a single character remains.
            while (strColumnName.Length > 1)
            {
                // The first fold adds 26 to step past the single-letter columns. Example "AB": 26
                // + 0*26 + 1 = 27. Example "BA": 26 + 1*26 + 0 = 52, which GetColumnName(52) turns
                // back into "BA". Every later fold counts the letters so far one-based too, so
                // "AAA" gives (26 + 1)*26 + 0 = 702, as GetColumnName(702) is "AAA".
                if (first)
                {
                    index = 26 + (index * 26) + strColumnName[1] - 65;
                    first = false;
                }
                else
                    index = ((index + 1) * 26) + strColumnName[1] - 65;

                // Drops the letter just folded in, so the next pass reads the following one at
                // position 1.
                strColumnName = strColumnName.Substring(1);
            }

            return index;
        }


        /// <summary>
        ///     Formatiert angegebenen Zellenraum in Euro-Format
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="iColStart">Anfangsspalte</param>
        /// <param name="iColEnd">Schlussspalte</param>
        public Utils.Result FormatEuro(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd)
        {

            // _excelCulture is shared state of the class; when it is null the comma-decimal
            // pattern at the end is used.
            if (_excelCulture != null)
            {
                // A "." separator gives "#,##0.00 €", shown as 1,234.50 €. Any other separator
                // gives "#.##0,00 €", shown as 1.234,50 €. FormatUserDefined assigns
                // NumberFormatLocal, so Excel reads the separators in the pattern in its own
                // locale.
                if (_excelCulture.NumberFormat.CurrencyDecimalSeparator == ".")
                    return this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#,##0.00 €");
                else
                    return this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#.##0,00 €");
            }

            // Reached only when _excelCulture is null.
            return this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#.##0,00 €");
        }
        /// <summary>
        ///     Formatiert angegebenen Zellenraum in Euro-Format
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="strColStart">Anfangsspalte (e.g. "A", "AA")</param>
        /// <param name="strColEnd">Schlussspalte (e.g. "D", "AB")</param>
        public Utils.Result FormatEuro(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd)
        {
            // Starts as a failure with an empty message. On the success path it is replaced by the
            // result of the inner call.
            Utils.Result result = new Utils.Result(false, string.Empty);
            Excel.Range range = null;

            try
            {
                myWS.Activate();

                // Column letters are resolved by asking Excel for row 1 of that column.
                // Range.Column is 1-based, so "A" gives 1 and "AA" gives 27, one more than
                // GetColumnIndex returns for the same letters. Invalid letters make Excel throw,
                // which ends in the catch.
                range = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = range.Column;

                ReleaseObject(range);
                range = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = range.Column;

                if (_excelCulture != null)
                {
                    if (_excelCulture.NumberFormat.CurrencyDecimalSeparator == ".")
                        result = this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#,##0.00 €");
                    else
                        result = this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#.##0,00 €");
                }
                else
                    result = this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#.##0,00 €");

                // An inner failure is turned into an exception so the catch below logs it a second
                // time and wraps its message, e.g. "FormatEuro: Error ... FormatUserDefined: Error
                // ...".
                if (!result.OpSucceeded)
                    throw new XLSException(result.ErrMsg);
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " FormatEuro: " + e.Message);
                result.ErrMsg = "FormatEuro: Error while trying to set data format to Euro. " + e.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                // Runs on every path, with the range last assigned above.
                ReleaseObject(range);
            }

            return result;
        }


        /// <summary>
        ///		Formatiert angegebenen Zellenraum in Dezimalzahl-Format
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="iColStart">Anfangsspalte</param>
        /// <param name="iColEnd">Schlussspalte</param>
        public Utils.Result FormatDecimal(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd)
        {
            // Without a culture, or with a non-"." separator, the comma-decimal pattern is used.
            // 1234.5 shows as 1.234,50 here and as 1,234.50 with "#,##0.00".
            if (_excelCulture != null)
            {
                if (_excelCulture.NumberFormat.CurrencyDecimalSeparator == ".")
                    return this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#,##0.00");
                else
                    return this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#.##0,00");
            }
            return this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#.##0,00");
        }
        /// <summary>
        ///     Formatiert angegebenen Zellenraum in Dezimal-Format
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="strColStart">Anfangsspalte (e.g. "A", "AA")</param>
        /// <param name="strColEnd">Schlussspalte (e.g. "D", "AB")</param>
        public Utils.Result FormatDecimal(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd)
        {
            Utils.Result result = new Utils.Result(false, string.Empty);
            Excel.Range range = null;

            try
            {
                myWS.Activate();

                // Letters are resolved to 1-based column numbers the same way as in the euro
                // overload.
                range = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = range.Column;

                ReleaseObject(range);
                range = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = range.Column;

                if (_excelCulture != null)
                {
                    if (_excelCulture.NumberFormat.CurrencyDecimalSeparator == ".")
                        result = this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#,##0.00");
                    else
                        result = this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#.##0,00");
                }
                else
                    result = this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "#.##0,00");

                // A failed inner result is rethrown so the catch logs it and prefixes the message
                // with this method's name.
                if (!result.OpSucceeded)
                    throw new XLSException(result.ErrMsg);
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " FormatDecimal: " + e.Message);
                result.ErrMsg = "FormatDecimal: Error while trying to set data format to decimal. " + e.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return result;
        }


        /// <summary>
        ///		Formatiert angegebenen Zellenraum in Ganzzahl-Format
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="iColStart">Anfangsspalte</param>
        /// <param name="iColEnd">Schlussspalte</param>
        public Utils.Result FormatInteger(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd)
        {
            // "###0" has no thousands separator and no decimals. 1234.6 displays as 1235, while
            // the stored value keeps its fraction.
            return this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "###0");
        }
        /// <summary>
        ///     Formatiert angegebenen Zellenraum in Ganzzahl-Format
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="strColStart">Anfangsspalte (e.g. "A", "AA")</param>
        /// <param name="strColEnd">Schlussspalte (e.g. "D", "AB")</param>
        public Utils.Result FormatInteger(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd)
        {
            Utils.Result result = new Utils.Result(false, string.Empty);
            Excel.Range range = null;

            try
            {
                myWS.Activate();

                range = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = range.Column;

                ReleaseObject(range);
                range = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = range.Column;

                // Goes straight to FormatUserDefined; the integer pattern does not depend on
                // _excelCulture.
                result = this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "###0");

                // A failed inner result is logged a second time by the catch and wrapped with this
                // method's prefix.
                if (!result.OpSucceeded)
                    throw new XLSException(result.ErrMsg);
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " FormatInteger: " + e.Message);
                result.ErrMsg = "FormatInteger: Error while trying to set data format to integer. " + e.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return result;
        }


        /// <summary>
        ///		Formatiert angegebenen Zellenraum in Text-Format
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="iColStart">Anfangsspalte</param>
        /// <param name="iColEnd">Schlussspalte</param>
        public Utils.Result FormatText(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd)
        {
            // "@" is Excel's text format; cells then show and accept content as text rather than
            // as numbers.
            return this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "@");
        }
        /// <summary>
        ///     Formatiert angegebenen Zellenraum in Text-Format
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="strColStart">Anfangsspalte (e.g. "A", "AA")</param>
        /// <param name="strColEnd">Schlussspalte (e.g. "D", "AB")</param>
        public Utils.Result FormatText(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd)
        {
            Utils.Result result = new Utils.Result(false, string.Empty);
            Excel.Range range = null;

            try
            {
                myWS.Activate();

                range = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = range.Column;

                ReleaseObject(range);
                range = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = range.Column;

                // Goes straight to FormatUserDefined with the text pattern, as the integer
                // overload does.
                result = this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "@");

                if (!result.OpSucceeded)
                    throw new XLSException(result.ErrMsg);
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " FormatText: " + e.Message);
                result.ErrMsg = "FormatText: Error while trying to set data format to text. " + e.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return result;
        }

        /// <summary>
        ///		Formatiert angegebenen Zellenraum in Datum-Format
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="iColStart">Anfangsspalte</param>
        /// <param name="iColEnd">Schlussspalte</param>
        /// <param name="bGerman">Benutzung der Deutschen-Formatierung (nur für übersetzbare Excel-Versionen gültig)</param>
        public Utils.Result FormatDate(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, bool bGerman)
        {
            string strFormat = "";

            // "tt.MM.jjjj" uses German-language day and year letters and is applied through
            // NumberFormatLocal, so it only fits an Excel running with German format language.
            // Otherwise "yyyy-mm-dd" is used, where Excel reads the "mm" between year and day as
            // the month.
            if (bGerman)
                strFormat = "tt.MM.jjjj";
            else
                strFormat = "yyyy-mm-dd";

            return this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, strFormat);
        }
        /// <summary>
        ///     Formatiert angegebenen Zellenraum in Datum-Format
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="strColStart">Anfangsspalte (e.g. "A", "AA")</param>
        /// <param name="strColEnd">Schlussspalte (e.g. "D", "AB")</param>
        /// <param name="bGerman">Benutzung der Deutschen-Formatierung (nur für übersetzbare Excel-Versionen gültig)</param>
        public Utils.Result FormatDate(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, bool bGerman)
        {
            Utils.Result result = new Utils.Result(false, string.Empty);
            Excel.Range range = null;

            try
            {
                myWS.Activate();

                range = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = range.Column;

                ReleaseObject(range);
                range = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = range.Column;

                // Delegates to the integer FormatDate overload rather than to FormatUserDefined,
                // so the pattern choice lives in one place.
                result = this.FormatDate(myWS, iRowStart, iRowEnd, iColStart, iColEnd, bGerman);

                if (!result.OpSucceeded)
                    throw new XLSException(result.ErrMsg);
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " FormatDate: " + e.Message);
                result.ErrMsg = "FormatDate: Error while trying to set data format to date. " + e.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return result;
        }

        /// <summary>
        ///		Formatiert angegebenen Zellenraum in Prozentzahl-Format
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="iColStart">Anfangsspalte</param>
        /// <param name="iColEnd">Schlussspalte</param>
        public Utils.Result FormatPercent(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd)
        {
            if (_excelCulture != null)
            {
                // "0.00%" shows 0.1234 as 12.34%. The comma version "0,00%" shows it as 12,34%. A
                // null culture also takes the comma version.
                if (_excelCulture.NumberFormat.CurrencyDecimalSeparator == ".")
                    return this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "0.00%");
                else
                    return this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "0,00%");
            }
            return this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, "0,00%");
        }
        /// <summary>
        ///     Formatiert angegebenen Zellenraum in Prozentzahl-Format
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="strColStart">Anfangsspalte (e.g. "A", "AA")</param>
        /// <param name="strColEnd">Schlussspalte (e.g. "D", "AB")</param>
        public Utils.Result FormatPercent(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd)
        {
            Utils.Result result = new Utils.Result(false, string.Empty);
            Excel.Range range = null;
            
            try
            {
                myWS.Activate();

                range = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = range.Column;

                ReleaseObject(range);
                range = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = range.Column;

                // Delegates to the integer FormatPercent overload, so the culture check is done
                // once there.
                result = this.FormatPercent(myWS, iRowStart, iRowEnd, iColStart, iColEnd);

                if (!result.OpSucceeded)
                    throw new XLSException(result.ErrMsg);
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " FormatPercent: " + e.Message);
                result.ErrMsg = "FormatPercent: Error while trying to set data format to percent. " + e.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return result;
        }


        /// <summary>
        /// Formatiert angegebenen Zellenraum mit benutzerdefinierter Formatierung
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="iColStart">Anfangsspalte</param>
        /// <param name="iColEnd">Schlussspalte</param>
        /// <param name="strFormat">Format-String (z. B tt/mm/jjjj)</param>
        public Utils.Result FormatUserDefined(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, string strFormat)
        {
            Utils.Result result = new Utils.Result(false, string.Empty);
            Excel.Range range = null;

            try
            {
                // The sheet is activated before any cell is addressed, as in every interop method
                // here.
                myWS.Activate();

                // Hole die Referenz auf Range 

                range = (Microsoft.Office.Interop.Excel.Range)myWS.Cells[iRowStart, iColStart];
                // Cells are 1-based (row, column). Resize uses absolute differences, so the block
                // always starts at the start cell and grows right and down. Rows 2 to 5 with
                // columns 3 to 4 give a 4 x 2 block, C2:D5. Start values must therefore be the
                // top-left corner.
                Excel.Range cell = range;
                range = range.Resize[Math.Abs(iRowEnd - iRowStart) + 1, Math.Abs(iColEnd - iColStart) + 1];
                ReleaseObject(cell);

                // formatierung-Format zuweisen
                range.NumberFormatLocal = strFormat;

                // Set only after the assignment; a pattern Excel rejects throws first and ends in
                // the catch with OpSucceeded false.
                result.OpSucceeded = true;
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " FormatUserDefined: " + e.Message);
                result.ErrMsg = "FormatUserDefined: Error while trying to set user defined data format. " + e.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                // Receives the resized block; the single start cell it replaced in the variable
                // was released then.
                ReleaseObject(range);
            }

            return result;
        }
        /// <summary>
        ///     Formatiert angegebenen Zellenraum mit benutzerdefinierter Formatierung
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="strColStart">Anfangsspalte (e.g. "A", "AA")</param>
        /// <param name="strColEnd">Schlussspalte (e.g. "D", "AB")</param>
        /// <param name="strFormat">Format-String (z. B tt/mm/jjjj)</param>
        public Utils.Result FormatUserDefined(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, string strFormat)
        {
            Utils.Result result = new Utils.Result(false, string.Empty);
            Excel.Range range = null;

            try
            {
                myWS.Activate();

                range = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = range.Column;

                ReleaseObject(range);
                range = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = range.Column;

                // Delegates with 1-based column numbers, which the integer overload passes
                // directly to Cells.
                result = this.FormatUserDefined(myWS, iRowStart, iRowEnd, iColStart, iColEnd, strFormat);

                if (!result.OpSucceeded)
                    throw new XLSException(result.ErrMsg);
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " FormatUserDefined: " + e.Message);
                result.ErrMsg = "FormatUserDefined: Error while trying to set user defined data format. " + e.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return result;
        }

        /// <summary>
        ///     Defines background cell color of the specified cell space.
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="iColStart">Anfangsspalte</param>
        /// <param name="iColEnd">Schlussspalte</param>
        /// <param name="clColor">Farbe</param>
        public Utils.Result SetBackgroundColor(Excel.Worksheet myWS, int iRowStart, int iRowEnd, int iColStart, int iColEnd, System.Drawing.Color clColor)
        {
            Utils.Result result = new Utils.Result(false, string.Empty);
            Excel.Range oCellArea = null;

            try
            {
                myWS.Activate();
                // Unlike FormatUserDefined, this range is spanned by two corner cells, so swapped
                // start and end values still cover the same rectangle.
                oCellArea = myWS.get_Range(myWS.Cells[iRowStart, iColStart], myWS.Cells[iRowEnd, iColEnd]);
                oCellArea.Interior.Color = System.Drawing.ColorTranslator.ToOle(clColor);

                // Success is reported only after the colour assignment returned without an
                // exception.
                result.OpSucceeded = true;
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " SetBackgroundColor: " + e.Message);
                result.ErrMsg = "SetBackgroundColor: Error while trying to set background color. " + e.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(oCellArea);
            }

            return result;
        }

        /// <summary>
        ///     Defines background cell color of the specified cell space.
        /// </summary>
        /// <param name="myWS">Aktuelle Worksheet</param>
        /// <param name="iRowStart">Anfangszeile</param>
        /// <param name="iRowEnd">Schlusszeile</param>
        /// <param name="strColStart">Anfangsspalte (e.g. "A", "AA")</param>
        /// <param name="strColEnd">Schlussspalte (e.g. "D", "AB")</param>
        /// <param name="clColor">Farbe</param>
        public Utils.Result SetBackgroundColor(Excel.Worksheet myWS, int iRowStart, int iRowEnd, string strColStart, string strColEnd, System.Drawing.Color clColor)
        {
            Utils.Result result = new Utils.Result(false, string.Empty);
            Excel.Range range = null;

            try
            {
                myWS.Activate();

                range = myWS.Range[strColStart + "1", strColStart + "1"];
                int iColStart = range.Column;

                ReleaseObject(range);
                range = myWS.Range[strColEnd + "1", strColEnd + "1"];
                int iColEnd = range.Column;

                // Delegates to the integer overload with the 1-based column numbers resolved
                // above. A failed result is turned into an exception just below, so the error is
                // logged twice.
                result = this.SetBackgroundColor(myWS, iRowStart, iRowEnd, iColStart, iColEnd, clColor);

                if (!result.OpSucceeded)
                    throw new XLSException(result.ErrMsg);
            }
            catch (Exception e)
            {
                LoggingService.Log(LogLevelEnum.ERROR, (GetType().Name.Equals("String") ? ToString() : GetType().Name) + " SetBackgroundColor: " + e.Message);
                result.ErrMsg = "SetBackgroundColor: Error while trying to set background color. " + e.Message;
                result.OpSucceeded = false;
            }
            finally
            {
                ReleaseObject(range);
            }

            return result;
        }
    }
}
