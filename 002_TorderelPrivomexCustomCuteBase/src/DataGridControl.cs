using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient ;

namespace Torderel.Privomex.Custom.CuteBase {
    public partial class DataGridControl : UserControl {

		public	delegate void GridSelectionConfirmed(Object[] selectedRowData, DataGridControl sender, string hint) ;
		public	event GridSelectionConfirmed SelectionSignalled ;

        protected BindingSource _bdSrc;
        protected SqlDataAdapter _dapt;
        protected string _sourceSqlSelect;
        private bool _dirty;
		private EditMode _gridEditMode ;
		private int[] _colWidths ;

		public DataGridControl() {
			InitializeComponent();
		}

		#region public access functions

		private void dataGridView_DoubleClick(object sender, EventArgs e) {
			raiseSelection();
		}
		public void raiseSelection() {
			// only if select signaling mode
			if( (_gridEditMode & EditMode.signalSelect) != EditMode.signalSelect ) {
				return ;
			}

			DataGridViewRow dr = dataGridView.CurrentRow ;
			if( dr == null ){
				return ;
			}
			int nCols = dr.Cells.Count ;
			Object[] selection = new Object[nCols] ;
			for( int i = 0 ; i < nCols ; i++ ){
				selection[i] = dr.Cells[i].Value ;
			}
			if( SelectionSignalled != null ){
				SelectionSignalled(selection, this, "select") ;
			}
		}
		/// <summary>
		/// setupData() - Prepare the data via a 
		/// </summary>
        public void setupData(SqlCommand sqlCmd) {
            _dapt = new SqlDataAdapter(sqlCmd);

            SqlCommandBuilder scbx = new SqlCommandBuilder(_dapt);

            _sourceSqlSelect = sqlCmd.CommandText;
            DataTable table = new DataTable();
            table.TableName = "GridTable";
            _dapt.Fill(table);
            setupData(table);
        }

        public void setupData(DataTable table) {

			if( (_gridEditMode & EditMode.rowNumbers) == EditMode.rowNumbers ){
				table.Columns.Add("#") ;
			}

            _bdSrc = new BindingSource();
            _bdSrc.DataSource = table;
            _bdSrc.AddingNew += new AddingNewEventHandler(bdSrc_AddingNew);

			dataGridView.DataSource = _bdSrc;

			if( (_gridEditMode & EditMode.rowNumbers) == EditMode.rowNumbers ){
				setupRecNumbers() ;
			}

            table.RowChanging += new DataRowChangeEventHandler(table_RowChanging);
            table.RowChanged += new DataRowChangeEventHandler(table_Changed);
            table.RowDeleted += new DataRowChangeEventHandler(table_Changed);
            table.TableNewRow += new DataTableNewRowEventHandler(table_TableNewRow);
            _dirty = false;
        }

		public object DataSource { get{ return _bdSrc == null ? null : _bdSrc.DataSource ; } }

		public void setupRecNumbers(){
			// write record numbers
			int nRowNr = 1 ;
			// extend recordnumbers to length of result
			int nFormatLen = (""+dataGridView.Rows.Count).Length ;
			string sNumberFormat = "{0:" ;
			for( int i = 0 ; i < nFormatLen ; i++ ){
				sNumberFormat += "0" ;
			}
			sNumberFormat += "}" ;
			// separate and black out the recordnumber column
			// do this via column index wich is last one now ('s=ugly)
			int nCol = dataGridView.Columns.Count - 1 ;
			foreach( DataGridViewRow dr in dataGridView.Rows ){
				String s = String.Format(sNumberFormat, nRowNr++) ;
				dr.Cells[nCol].Value = s ;
			}
			dataGridView.Columns[nCol].DisplayIndex = 0 ;
		}

		// Mono's grid asks for its new row twice when the user enters it; the second AddNew commits
		// the first one, still empty, which is dropped here.
		void bdSrc_AddingNew(object sender, AddingNewEventArgs e) {
			DataRowView cur = _bdSrc.Current as DataRowView;
			if (cur != null && cur.Row.RowState == DataRowState.Added && isEmpty(cur.Row))
				cur.Row.Delete();
		}

		static bool isEmpty(DataRow row) {
			return Array.TrueForAll(row.ItemArray, v => v == DBNull.Value);
		}

		void table_TableNewRow(object sender, DataTableNewRowEventArgs e) {
			_dirty = true;
		}

		// Mono's grid moves its current cell onto its new row when an empty list gets a row, before it
		// shows that row, and commits its new row there; so the new row is left out until the row is in.
		void table_RowChanging(object sender, DataRowChangeEventArgs e) {
			if (e.Action == DataRowAction.Add && _bdSrc.Count == 0)
				dataGridView.AllowUserToAddRows = false;
		}

		void table_Changed(object sender, DataRowChangeEventArgs e) {
			dataGridView.AllowUserToAddRows = (_gridEditMode & EditMode.editable) == EditMode.editable;
			if (e.Action == DataRowAction.Add && isEmpty(e.Row))
				BeginInvoke(new Action<DataRow>(dropEmptyRow), e.Row);
			_dirty = true;
		}

		// When the user leaves its new row untouched, Mono's grid commits that row empty and keeps a row
		// of its own for each time it heard a row added: once the grid is done, both go.
		void dropEmptyRow(DataRow row) {
			if (row.RowState == DataRowState.Added && isEmpty(row))
				row.Delete();
			while (dataGridView.Rows.Count > _bdSrc.Count + 1)
				dataGridView.Rows.RemoveAt(_bdSrc.Count);
		}

		#endregion

		#region public properties


		/// <summary>
		/// IsDirty 
		/// </summary>
		public bool IsDirty{ get{return _dirty;} set{_dirty = value;} }

		private void dataGridView_DragDrop(object sender, DragEventArgs e) {

		}

		public void DuplicateCurrentRows() {
			DataTable dtSrc = (dataGridView.DataSource as DataTable) ;
			if( dtSrc == null && _bdSrc != null ) {
				dtSrc = _bdSrc.DataSource as DataTable ;
			}
			foreach( DataGridViewRow dr in dataGridView.SelectedRows ) {
				DataRow drx = dtSrc.NewRow() ;
				foreach( DataGridViewCell c in dr.Cells ) {
					drx[c.ColumnIndex] = "" + c.Value ;
				}
				// add to data table
				dtSrc.Rows.Add(drx) ;
			}
			_dirty = true ;
		}

        /// <summary>
        /// GridEditMode - allowUserToAdd/Del/Edit
        /// </summary>
        public EditMode GridEditMode {
            get { return _gridEditMode;}
            set {
                _gridEditMode = value;
                setEditMode();
            }
        }

		protected virtual void setEditMode() {

			bool bEditable = (_gridEditMode & EditMode.editable) == EditMode.editable ;	 // editing only when editable
			dataGridView.AllowUserToAddRows = bEditable ;
			dataGridView.AllowUserToDeleteRows = bEditable ;
			dataGridView.ReadOnly = !bEditable ;
			dataGridView.AllowDrop = bEditable ;

			if( (_gridEditMode & EditMode.clipCopyHeader) == EditMode.clipCopyHeader ) {
				dataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
			} else {
				dataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			}

			if( (_gridEditMode & EditMode.noSort) == EditMode.noSort ) {
				foreach( Object o in dataGridView.Columns) {
					((DataGridViewColumn)o).SortMode = DataGridViewColumnSortMode.NotSortable;
				}
			}
		}

        public void Save() {
			if( (_gridEditMode & EditMode.editable) != EditMode.editable )		// no saving when not editable
					return;
            if (_dapt == null || _bdSrc == null) {
                return;
            }

            // the row being edited is saved too; the grid's empty new row is not
            DataRowView cur = _bdSrc.Current as DataRowView;
            if (cur != null && !(cur.IsNew && isEmpty(cur.Row))) {
                // unheard by Mono's grid, which would cancel its new row on hearing it added
                _bdSrc.RaiseListChangedEvents = false;
                _bdSrc.EndEdit();
                _bdSrc.RaiseListChangedEvents = true;
            }
            DataTable tbl = (DataTable)_bdSrc.DataSource;
            _dapt.Update(tbl);
            _dirty = false;
        }
        #endregion

		private void dataGridView_DragEnter(object sender, DragEventArgs e) {
			e.Effect = DragDropEffects.Copy;
		}

		// Clicked on its new row from above its last row, Mono's grid moves the binding to the last row on
		// the way and loses track of its rows; so the binding is moved there before the grid takes the click.
		private void dataGridView_MouseDown(object sender, MouseEventArgs e) {
			if (_bdSrc != null && _bdSrc.Count > 0 && dataGridView.CurrentRow != null && !dataGridView.CurrentRow.IsNewRow
				&& dataGridView.HitTest(e.X, e.Y).RowIndex == dataGridView.NewRowIndex)
				_bdSrc.Position = _bdSrc.Count - 1;
		}

		// Mono's grid makes its columns anew when its handle is created; they take the widths again.
		private void dataGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e) {
			if (_colWidths != null && e.Column.Index < _colWidths.Length)
				e.Column.Width = _colWidths[e.Column.Index] ;
		}

		public void setupColWidths(int[] widths) {
			_colWidths = widths ;
			for( int i = 0  ; i < widths.Length ; i++ ) {
				if (dataGridView.Columns.Count <= i) { 
					break; 
				}
				dataGridView.Columns[i].Width = widths[i] ;
			}
		}
		public void setupColWidths(int[] widths, int[] lenghts) {
			setupColWidths(widths) ;
			// set column max length
			if (lenghts == null) {
				return; 
			}

			for (int i = 0; i < widths.Length; i++) {
				if (dataGridView.Columns.Count <= i) {
					break;
				}
				DataGridViewColumn dcol = dataGridView.Columns[i];
				if (dcol is DataGridViewTextBoxColumn) {
					((DataGridViewTextBoxColumn)dcol).MaxInputLength = lenghts[i];
				}
			}
		}
    }
}
