/*
 * Wraps a DataGridControl in a dialog whose buttons and behaviour follow the EditMode flags given
 * to the constructor. The constructor decodes those flags once to decide which of Save, Print,
 * Close and Select are shown and where they sit, and it subscribes to the control's selection
 * event. Data arrives later through setupData, which passes a command or table straight to the
 * control. Selecting and saving are done by the control; the form forwards the selection event,
 * reports results in message boxes and closes itself according to CloseOnSelection and
 * CloseOnSave.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace Torderel.Privomex.Custom.CuteBase
{
    public partial class DataGridForm : Form
    {
        /// <summary>
        /// Signature of GridPrintEvent; btn_Print_Click passes the form itself and always an empty
        /// hint.
        /// </summary>
        public delegate void GridPrinting(DataGridForm sender, string hint);

        public event DataGridControl.GridSelectionConfirmed SelectionSignalled;
        public event GridPrinting GridPrintEvent;

        /// <summary>
        /// Created only when the print flag is set, so it stays null in every other mode and
        /// btn_Print_Click then does nothing.
        /// </summary>
        private GridViewPrinter _gvPrinter = null;
        private bool _closeOnSelection = true;
        private bool _closeOnSave = true;

        public DataGridForm()
            : this(EditMode.view)
        {
        }

        public DataGridForm(EditMode em)
        {
            InitializeComponent();
            dataGridControl.GridEditMode = em;

            bool enablePrint = false;
            // EditMode is tested as bit flags, so a combined value such as edit | print turns on
            // both buttons.
            bool enableEdit = ((EditMode.edit & em) == EditMode.edit);
            bool enableSelect = ((EditMode.select & em) == EditMode.select);

            if ((EditMode.print & em) == EditMode.print)
            {
                enablePrint = true;
                _gvPrinter = new GridViewPrinter();
            }

            // Buttons are laid out left to right from Save's position, and each visible button
            // pushes the next one its width plus 10 pixels right. In plain view mode, Print and Close both land
            // on Save's spot. With edit and print, Print sits at +131 and Close at +262 (at 96 dpi).
            Point nextPos = btn_Save.Location;
            if (enableEdit)
                nextPos.Offset(btn_Save.Width + 10, 0);

            btn_Print.Location = nextPos;
            if (enablePrint)
                nextPos.Offset(btn_Save.Width + 10, 0);
            btn_Close.Location = nextPos;
            btn_Select.Location = nextPos;

            btn_Save.Visible = enableEdit;
            btn_Print.Visible = enablePrint;
            // Close and Select share one position, and only one of them is shown, chosen by the
            // select flag.
            btn_Close.Visible = !enableSelect;
            btn_Select.Visible = enableSelect;

            dataGridControl.SelectionSignalled += propagateSelectionSignalled;
        }

        /// <summary>
        /// Subscribers run before the form closes, so they can still read the grid. The form closes
        /// even with no subscriber, as long as CloseOnSelection is true.
        /// </summary>
        private void propagateSelectionSignalled(object[] selectedRowData, DataGridControl sender, string hint)
        {
            if (SelectionSignalled != null)
            {
                SelectionSignalled(selectedRowData, sender,hint);
            }

            if (CloseOnSelection)
                Close();
        }

        public DataGridForm(SqlCommand sqlCmd, EditMode em) : this(em)
        {
            setupData(sqlCmd);
        }

        public DataGridForm(SqlCommand sqlCmd)
            : this(sqlCmd,EditMode.view)
        {
        }

        public void setupData(System.Data.SqlClient.SqlCommand sqlCmd)
        {
            dataGridControl.setupData(sqlCmd);
        }

        public void setupData(DataTable table)
        {
            dataGridControl.setupData(table);
        }

        public Boolean CloseOnSelection
        {
            get { return _closeOnSelection; }
            set { _closeOnSelection = value; }
        }

        public Boolean CloseOnSave
        {
            get { return _closeOnSave; }
            set { _closeOnSave = value; }
        }

        public EditMode GridEditMode
        {
            get { return dataGridControl.GridEditMode; }
            set { dataGridControl.GridEditMode = value; }
        }

        private void DataGridForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // feststellen , ob Änderungen aufgelaufen, aber nicht gespeichert sind.
            // wenn ja, Warnung
            EditMode em = dataGridControl.GridEditMode;
            Boolean isDirty = dataGridControl.IsDirty;
            // The question is asked only when IsDirty is true and the edit flag is set; answering
            // Cancel sets e.Cancel and keeps the form open.
            if (isDirty && (EditMode.edit == (em & EditMode.edit)))
            {
                DialogResult ret = MessageBox.Show("Daten wurden geändert. Wollen Sie trotzdem schließen ?", "Achtung",
                    MessageBoxButtons.OKCancel);
                if (System.Windows.Forms.DialogResult.Cancel == ret)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        private void btn_Select_Click(object sender, EventArgs e)
        {
            dataGridControl.raiseSelection();
        }

        private void btn_Save_Click(object sender, EventArgs e)
        {
            // save result from the form into the database
            try
            {
                // If Save throws, the message is shown and the form stays open; the success
                // message and the optional close follow only a save that completed.
                dataGridControl.Save();
                MessageBox.Show("Die Änderungen wurden in die Tabelle gespeichert.");
                if ( _closeOnSave)
                    Close();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        public void setupColWidths(int[] widths)
        {
            dataGridControl.setupColWidths(widths);
        }

        private void btn_Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btn_Print_Click(object sender, EventArgs e)
        {
            if (_gvPrinter == null)
                return;

            DataGridView dgv = dataGridControl.dataGridView;
            try
            {
                // Handlers run before the print job starts and can still adjust the grid;
                // exceptions from them or from printing are logged, not shown.
                if (GridPrintEvent != null)
                    GridPrintEvent(this, "");
                _gvPrinter.StartPrintJob(Text, dgv);
            }
            catch (Exception exc)
            {
                Log.Error(this, "btn_print_click", exc);
            }
        }
    }
}
