/*
 * Adds file import and export to DataGridForm, always working on the DataTable bound to the
 * inherited grid control. Export writes that table as XML, as tab-separated text with a header
 * line, or as one SQL INSERT statement per row. Import first marks every existing row deleted with
 * ClearDataTable and then adds the rows read from XML or tab-separated text. Each button handler
 * asks for a file name, returns silently when the dialog is cancelled, and shows any exception in
 * a message box instead of letting it escape. Numbers are written with a dot as decimal separator
 * and date-times as yyyy-MM-dd HH:mm:ss.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace Torderel.Privomex.Custom.CuteBase
{
    public partial class DataGridFormEx : DataGridForm
    {
        /// <summary>
        /// The base constructor sets up the buttons for em first, and then this class's own
        /// designer settings are applied on top of them.
        /// </summary>
        public DataGridFormEx(EditMode em)
            : base(em)
        {
            InitializeComponent();
        }

        public DataGridFormEx() : this(EditMode.view)
        {
        }

        public DataGridFormEx(System.Data.SqlClient.SqlCommand sqlCmd, EditMode em) : this(em)
        {
            setupData(sqlCmd);
        }

        public DataGridFormEx(System.Data.SqlClient.SqlCommand sqlCmd) : this(sqlCmd,EditMode.view)
        {
        }

        private void btn_SaveXml_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog dlg = new SaveFileDialog();
                if (DialogResult.OK != dlg.ShowDialog())
                    return;
                string dstFile = dlg.FileName;
                // The cast assumes the control's DataSource is a DataTable; any other source
                // throws here and ends up in the message box.
                DataTable dtbl = (DataTable)dataGridControl.DataSource;
                dtbl.WriteXml(dstFile);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        private void btn_LoadXml_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                if (DialogResult.OK != dlg.ShowDialog())
                    return;
                string srcFile = dlg.FileName;
                DataTable dtbl = (DataTable)dataGridControl.DataSource;
                // Existing rows are only marked deleted, not removed. ReadXml then adds the file's
                // rows to the same table and schema.
                ClearDataTable(dtbl);
                dtbl.ReadXml(srcFile);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Walks backwards because deleting a row that was added since the last AcceptChanges
        /// removes it from Rows at once, which would shift the indices of the rows after it.
        /// Unchanged or modified rows stay in Rows in the Deleted state.
        /// </summary>
        private void ClearDataTable(DataTable dtbl)
        {
            for (int i = dtbl.Rows.Count - 1; i >= 0; i--)
            {
                DataRow row = dtbl.Rows[i];
                row.Delete();
            }
        }

        private void btn_ExportSql_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog saveDlg = new SaveFileDialog();
                if (DialogResult.OK != saveDlg.ShowDialog())
                    return;
                string dstFile = saveDlg.FileName;
                DataTable dtbl = (DataTable)dataGridControl.DataSource;
                GenerateSql(dstFile, dtbl);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// Writes one line per row of the form INSERT INTO table ( a, b) VALUES (...); using the
        /// DataTable's TableName and column names exactly as they are, without brackets or quoting.
        /// </summary>
        private void GenerateSql(string dstFile, DataTable dtbl)
        {
            using (StreamWriter sw = new StreamWriter(dstFile))
            {
                String tableName = dtbl.TableName;
                StringBuilder sb = new StringBuilder();

                // generate names of columns
                int ncol = dtbl.Columns.Count;
                for (int i = 0; i < ncol; i++)
                {
                    DataColumn col = dtbl.Columns[i];
                    if (i > 0)
                        sb.Append(", ");
                    sb.Append(col.ColumnName);
                }
                // Built once and reused for every row, because the column list is the same in
                // every statement.
                string colnames = sb.ToString();

                StringBuilder sb2 = new StringBuilder();
                foreach (DataRow row in dtbl.Rows)
                {
                    // rows marked deleted by a load are not written
                    if (row.RowState == DataRowState.Deleted)
                        continue;
                    // Setting Length to zero reuses the builder's buffer for the next row instead
                    // of allocating a new one.
                    sb2.Length = 0;
                    sb2.Append("INSERT INTO "); sb2.Append(tableName);
                    sb2.Append(" ( "); sb2.Append(colnames); sb2.Append(") VALUES (");
                    for (int i = 0; i < ncol; i++)
                    {
                        DataColumn col = dtbl.Columns[i];
                        object data = row.ItemArray[i];
                        string sData = "";
                        // DBNull becomes the bare keyword null, which fits every column type.
                        if (DBNull.Value.Equals(data))
                            sData = "null";
                        else
                        {
                            // The column's declared type picks the literal form. A string it's
                            // becomes 'it''s', a date-time is quoted as yyyy-MM-dd HH:mm:ss, a
                            // decimal printed as 3,5 under a comma culture becomes 3.5, a bool 1 or
                            // 0, a GUID is quoted and bytes are written as 0x hex. Every other
                            // type, such as int, is written as its default ToString text.
                            switch (col.DataType.FullName)
                            {
                                case "System.String":
                                    sData = "'" + (((String)data).Replace("'", "''")) + "'";
                                    break;
                                case "System.DateTime":
                                    sData = "'" + ((DateTime)data).ToString("yyyy-MM-dd HH:mm:ss") + "'";
                                    break;
                                case "System.Decimal":
                                    sData = (Convert.ToString(data).Replace(',', '.'));
                                    break;
                                case "System.Double":
                                case "System.Single":
                                    sData = (Convert.ToString(data).Replace(',', '.'));
                                    break;
                                case "System.Boolean":
                                    sData = (bool)data ? "1" : "0";
                                    break;
                                case "System.Guid":
                                    sData = "'" + data + "'";
                                    break;
                                case "System.Byte[]":
                                    sData = "0x" + BitConverter.ToString((byte[])data).Replace("-", "");
                                    break;
                                default:
                                    sData = "" + data;
                                    break;
                            }
                        }
                        if (i > 0)
                            sb2.Append(", ");
                        sb2.Append(sData);

                    }
                    sb2.Append(");");
                    sw.WriteLine(sb2.ToString());
                }
            }

        }

        /// <summary>
        /// Produces the tab-separated layout that ReadCsv reads back: a header line of column
        /// names, then one line per row with the fields in column order.
        /// </summary>
        private void GenerateCsv(string dstFile, DataTable dtbl)
        {
            char sep = '\t';
            String DATETIMEFMT = "yyyy-MM-dd HH:mm:ss";
            // Empty, so strings and date-times are written without any surrounding quotes.
            String STRQUOT = "";

            using (StreamWriter sw = new StreamWriter(dstFile))
            {
                String tableName = dtbl.TableName;
                StringBuilder sb = new StringBuilder();

                // generate names of columns
                int ncol = dtbl.Columns.Count;
                for (int i = 0; i < ncol; i++)
                {
                    DataColumn col = dtbl.Columns[i];
                    if (i > 0)
                        sb.Append(sep);
                    sb.Append(col.ColumnName);
                }
                string colnames = sb.ToString();
                sw.WriteLine(colnames);

                StringBuilder sb2 = new StringBuilder();
                foreach (DataRow row in dtbl.Rows)
                {
                    if (row.RowState == DataRowState.Deleted)
                        continue;
                    sb2.Length = 0;
                    for (int i = 0; i < ncol; i++)
                    {
                        DataColumn col = dtbl.Columns[i];
                        object data = row.ItemArray[i];
                        string sData = "";
                        // Nulls are written as empty fields, unlike GenerateSql, which writes
                        // null.
                        if (DBNull.Value.Equals(data))
                            sData = "";
                        else
                        {
                            switch (col.DataType.FullName)
                            {
                                case "System.String":
                                    sData = STRQUOT + data+  STRQUOT;
                                    break;
                                case "System.DateTime":
                                    sData = STRQUOT+((DateTime)data).ToString(DATETIMEFMT) +STRQUOT;
                                    break;

                                case "System.Decimal":
                                    // Same comma-to-dot replacement as in GenerateSql, so 3,5 is
                                    // written as 3.5.
                                    sData = (Convert.ToString(data).Replace(',', '.'));
                                    break;
                                case "System.Double":
                                    sData = (Convert.ToString(data).Replace(',', '.'));
                                    break;
                                default:
                                    sData = "" + data;
                                    break;
                            }
                        }
                        if (i > 0)
                            sb2.Append(sep);
                        sb2.Append(sData);
                    }
                    sw.WriteLine(sb2.ToString());
                }
            }
        }

        private void btn_ExportCsv_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog saveDlg = new SaveFileDialog();
                if (DialogResult.OK != saveDlg.ShowDialog())
                    return;
                string dstFile = saveDlg.FileName;
                DataTable dtbl = (DataTable)dataGridControl.DataSource;
                GenerateCsv(dstFile, dtbl);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        private void btn_ImportCsv_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog dlg = new OpenFileDialog();
                if (DialogResult.OK != dlg.ShowDialog())
                    return;
                string srcFile = dlg.FileName;
                DataTable dtbl =(DataTable) dataGridControl.DataSource;
                // Like LoadXml, the current rows are marked deleted before the file's lines are
                // added.
                ClearDataTable(dtbl);
                ReadCsv(dtbl,srcFile);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        /// <summary>
        /// The header line is skipped; each other line is split on tabs and added as a new row, and
        /// Rows.Add converts each string to its column's type.
        /// </summary>
        private void ReadCsv(DataTable dtbl, string srcFile)
        {
            using (StreamReader sr = new StreamReader(srcFile))
            {
                int nrOK = 0;
                int nrLine = 0;
                for (; ; )
                {
                    string line = sr.ReadLine();
                    if (line == null)
                        break;
                    nrLine++;
                    // the header line of column names is no row, even where it would convert
                    if (nrLine == 1 && line == string.Join("\t", dtbl.Columns.Cast<DataColumn>().Select(c => c.ColumnName)))
                        continue;
                    string[] splitted = line.Split('\t');
                    int nsplit = splitted.Length;
                    int ncol = dtbl.Columns.Count;
                    object[] data = new object[ncol];
                    // Fields are matched to columns by position. Missing trailing fields become
                    // DBNull and extra fields are dropped, so the line a\tb on a three-column
                    // table gives a, b, DBNull. An empty field is the null that GenerateCsv wrote, and
                    // the dot it wrote in a decimal or double becomes the table's own separator.
                    for (int i = 0; i < ncol; i++)
                    {
                        Type type = dtbl.Columns[i].DataType;
                        if (i < nsplit && splitted[i] != "" && (type == typeof(decimal) || type == typeof(double)))
                            data[i] = splitted[i].Replace(".", dtbl.Locale.NumberFormat.NumberDecimalSeparator);
                        else if (i < nsplit && splitted[i] != "")
                            data[i] = splitted[i];
                        else
                            data[i] = DBNull.Value;
                    }
                    try
                    {
                        dtbl.Rows.Add(data);
                        nrOK++;
                    }
                    catch
                    {
                        // ignore errors on the first line (header)
                        if (nrLine > 1)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        private void datensatzanzahlToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Select() leaves out the rows left in the Deleted state by ClearDataTable.
            DataTable dtbl = (DataTable)dataGridControl.DataSource;
            MessageBox.Show("Anzahl Datensätze:" + dtbl.Select().Length);
        }
    }
}
