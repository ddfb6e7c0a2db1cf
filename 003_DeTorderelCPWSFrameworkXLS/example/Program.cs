/*
 * Example use of the ExcelClass library: creates a workbook, writes a table with a header row and
 * a sum formula, formats it, saves and closes it, then opens the file again and prints what it
 * reads back. The file goes to the directory given as first argument (default: the temp folder).
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using De.Torderel.CPWS.Framework.XLS;
using Microsoft.Office.Interop.Excel;

namespace XlsExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dir = args.Length > 0 ? args[0] : Path.GetTempPath();
            string file = Path.Combine(dir, "XlsExample.xls");
            if (File.Exists(file))
                File.Delete(file);

            var table = new DataTable();
            table.Columns.Add("Article", typeof(string));
            table.Columns.Add("Quantity", typeof(int));
            table.Columns.Add("Price", typeof(double));
            table.Rows.Add("Paper", 10, 2.5);
            table.Rows.Add("Pencil", 25, 0.8);
            table.Rows.Add("Folder", 4, 3.2);

            using (var excel = new ExcelClass())
            {
                Workbook wb = excel.CreateWorkbook(dir, "XlsExample.xls");
                Worksheet ws = excel.CreateWorksheet(wb, "Orders");
                Check(excel.InsertDataWithColumnHeader(ws, table, 1, "A"));
                Check(excel.InsertData(ws, "Total", 5, "A"));
                Check(excel.InsertFormulaSum(ws, 2, 4, "B", "B", 5, "B", false));
                Check(excel.SetFont(ws, 1, 1, "A", "C", "Arial", 11, true, false, Color.DarkBlue));
                Check(excel.FormatDecimal(ws, 2, 4, "C", "C"));
                Check(excel.SetColumnWidth(ws, "A", "A", 20));
                Check(excel.CloseWorkbook(wb, true));

                wb = excel.OpenWorkbook(file);
                ws = excel.GetWorksheet(wb, "Orders");
                string[,] data = excel.GetUsedRangeData(ws);
                Console.WriteLine("Read back from " + file + ":");
                for (int r = 0; r < data.GetLength(0); r++)
                {
                    var line = new string[data.GetLength(1)];
                    for (int c = 0; c < line.Length; c++)
                        line[c] = data[r, c];
                    Console.WriteLine(string.Join("\t", line));
                }
                Check(excel.CloseWorkbook(wb, false));
                excel.CloseExcel();
            }
            return 0;
        }

        private static void Check(De.Torderel.CPWS.Framework.Utils.Result result)
        {
            if (!result.OpSucceeded)
                throw new InvalidOperationException(result.ErrMsg);
        }
    }
}
