/*
 * Extends a grid control in two ways. Data errors from cell editing show as an error icon beside
 * the editor instead of an exception. Every key press in the grid or in any nested child control
 * goes to an optional filter callback, together with the current cell's text and position.
 * Subscription is recursive and follows controls as they are added or removed, so editing controls
 * created later are covered too. Helpers delete the currently bound row and test whether a grid
 * row holds any content.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Torderel.Privomex.Custom.CuteBase;

namespace Torderel.Privomex.Custom.SapConv.Skin
{
    public class ValiDataGrid : DataGridControl
    {
        /// <summary>
        /// One provider serves all cells; its icon width is also used to narrow the editor so the
        /// icon fits beside it.
        /// </summary>
        private ErrorProvider _oErrorProvider;

        /// <summary>
        /// Receives the cell text as currently shown in the editor plus the column and row index;
        /// setting Handled on e suppresses the key as for any KeyPress handler.
        /// </summary>
        public delegate void KeyPressFilter(object sender, KeyPressEventArgs e, string val, int colIdx, int rowIdx);
        public event KeyPressFilter KeyPressFilterHandler = null;

        public ValiDataGrid()
        {
            // Dieser Aufruf ist für den Windows Form-Designer erforderlich.
            InitializeComponent();

            _oErrorProvider = new ErrorProvider();
            dataGridView.DataError += new DataGridViewDataErrorEventHandler(ValiDataGrid_DataError);
            // A corrected value ends the edit, and the icon goes with it.
            dataGridView.CellEndEdit += delegate { _oErrorProvider.Clear(); };
        }

        /// <summary>
        /// Bereitet die error provider, um den Inhalt des Feldes zu prüfen.
        /// </summary>
        private void ValiDataGrid_DataError(object sender, System.Windows.Forms.DataGridViewDataErrorEventArgs e)
        {
            try
            {
                var grid = (DataGridView)sender;
                // Only errors raised while a cell is in edit mode get the icon; otherwise the
                // method returns without touching ThrowException.
                if (grid.EditingControl == null)
                    return;
                var editControl = grid.EditingControl;

                // Shrinks the editor by the icon width plus a 5-pixel gap so the icon is visible
                // inside the editing panel. Mono's grid has no editing panel: its editor fills the
                // cell itself.
                int panelWidth = mono ? grid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false).Width : grid.EditingPanel.Width;
                editControl.Width = panelWidth - _oErrorProvider.Icon.Width - 5;
                e.ThrowException = false;
                _oErrorProvider.SetError(editControl, e.Exception.Message);
            }
            catch { }
        }

        /// <summary>
        /// Imports für AddNewRow in Interface
        /// </summary>
        public void AddNewRow()
        {
            if (dataGridView.NewRowIndex >= 0)
                dataGridView.CurrentCell = dataGridView.Rows[dataGridView.NewRowIndex].Cells[0];
        }

        /// <summary>
        /// Returns the row view the binding context reports as current for _bdSrc, or null if
        /// reading or casting it throws.
        /// </summary>
        private DataRowView GetCurrent()
        {
            DataRowView row = null;
            try
            {
                row = (DataRowView)this.BindingContext[_bdSrc].Current;
            }
            catch { }
            return row;
        }

        /// <summary>
        /// Deleting through the row view routes the change to the bound table, where a row that
        /// existed before is only marked deleted until changes are accepted; with no current row,
        /// or with the grid's new row current, nothing happens. An edit of the row is cancelled first
        /// (Mono's grid, which begins one on a right click, would write it into the next row).
        /// </summary>
        public void RemoveCurrentRow()
        {
            DataRowView row = GetCurrent();
            if (row == null || (dataGridView.CurrentRow != null && dataGridView.CurrentRow.IsNewRow))
                return;
            dataGridView.CancelEdit();
            row.Delete();
        }

        /// <summary>
        /// A row is empty when every cell is null, DBNull or an empty string, e.g. {null, DBNull,
        /// ""} gives true, while {null, "0"} gives false because "0" has length 1.
        /// </summary>
        public bool IsRowEmpty(int rowIdx)
        {
            for (int colIdx = 0; colIdx < this.dataGridView.Columns.Count; colIdx++)
            {
                object cellVal = this.dataGridView.Rows[rowIdx].Cells[colIdx].Value;
                if (cellVal != null && !cellVal.Equals(DBNull.Value) && cellVal.ToString().Length > 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Hooks each control put into the grid, including all its children, so key presses
        /// anywhere reach Control_KeyPress.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            SubscribeEvents(e.Control);
            base.OnControlAdded(e);
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            UnsubscribeEvents(e.Control);
            base.OnControlRemoved(e);
        }

        /// <summary>
        /// Keeps subscriptions current for controls added deeper in the tree later, such as an
        /// editing control created when a cell enters edit mode.
        /// </summary>
        private void Control_ControlAdded(object sender, ControlEventArgs e)
        {
            SubscribeEvents(e.Control);
        }

        private void Control_ControlRemoved(object sender, ControlEventArgs e)
        {
            UnsubscribeEvents(e.Control);
        }

        /// <summary>
        /// Recurses over the control and its present descendants; subscribing the same control
        /// twice would make each key press reach the filter twice.
        /// </summary>
        private void SubscribeEvents(Control control)
        {
            control.KeyPress += new KeyPressEventHandler(Control_KeyPress);
            control.ControlAdded += new ControlEventHandler(Control_ControlAdded);
            control.ControlRemoved += new ControlEventHandler(Control_ControlRemoved);

            foreach (Control child in control.Controls)
            {
                SubscribeEvents(child);
            }
        }

        private void UnsubscribeEvents(Control control)
        {
            // Removing with a fresh delegate works because delegates compare equal by target and
            // method.
            control.KeyPress -= new KeyPressEventHandler(Control_KeyPress);
            control.ControlAdded -= new ControlEventHandler(Control_ControlAdded);
            control.ControlRemoved -= new ControlEventHandler(Control_ControlRemoved);

            foreach (Control child in control.Controls)
            {
                UnsubscribeEvents(child);
            }
        }

        /// <summary>
        /// bindet den Callback der ggf. spaeter gesetzt wird.
        /// </summary>
        private void Control_KeyPress(object sender, KeyPressEventArgs e)
        {
            // EditedFormattedValue is read during KeyPress, so for a text editor it holds the text
            // before the pressed character is inserted.
            if (KeyPressFilterHandler != null && this.dataGridView.CurrentCell != null)
            {
                int colIdx = this.dataGridView.CurrentCell.ColumnIndex;
                int rowIdx = this.dataGridView.CurrentCell.RowIndex;
                string val = Convert.ToString(this.dataGridView.CurrentCell.EditedFormattedValue);
                KeyPressFilterHandler(sender, e, val, colIdx, rowIdx);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
                _oErrorProvider.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion

        private IContainer components;
    }
}
