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
		protected static readonly bool mono = Type.GetType("Mono.Runtime") != null;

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

            SqlCommandBuilder cmdBuilder = new SqlCommandBuilder(_dapt);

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
				dr.Cells[nCol].Value = String.Format(sNumberFormat, nRowNr++) ;
			}
			dataGridView.Columns[nCol].DisplayIndex = 0 ;
		}

		// Mono's grid, when the user enters its new row, takes that row away from under its current cell
		// and asks for new items there. Here, as under .NET, the new row's item is asked for when the user
		// starts to edit it, its row goes above the new row, and it goes into the list when the user
		// enters the new row again; the binding is on the last item before the new row is entered.
		class Grid : DataGridView {
			BindingSource Source { get { return mono ? DataSource as BindingSource : null; } }

			protected override void OnUserAddedRow(DataGridViewRowEventArgs e) {
				if (Source == null)
					base.OnUserAddedRow(e);
				else
					Source.EndEdit();
			}

			public override bool BeginEdit(bool selectAll) {
				if (Source != null && CurrentCell != null && CurrentCell.RowIndex == NewRowIndex)
					Source.CurrencyManager.AddNew();
				return base.BeginEdit(selectAll);
			}

			protected override bool SetCurrentCellAddressCore(int columnIndex, int rowIndex, bool setAnchorCellAddress, bool validateCurrentCell, bool throughMouseClick) {
				if (Source != null && rowIndex >= 0 && rowIndex == NewRowIndex && Source.Count > 0)
					Source.Position = Source.Count - 1;
				return base.SetCurrentCellAddressCore(columnIndex, rowIndex, setAnchorCellAddress, validateCurrentCell, throughMouseClick);
			}

			// Mono's form, activated again (as when a message box closes), selects the control holding the
			// grid anew and raises Leave on the grid, which would end its edit each time; .NET raises none.
			protected override void OnLeave(EventArgs e) {
				Form form = FindForm();
				if (mono && form != null && form.ActiveControl != null && form.ActiveControl.Contains(this))
					return;
				base.OnLeave(e);
			}

			protected override void OnColumnAdded(DataGridViewColumnEventArgs e) {
				if (mono && e.Column is DataGridViewTextBoxColumn)
					e.Column.CellTemplate = new Cell();
				base.OnColumnAdded(e);
			}
		}

		// As under .NET, an emptied cell (its text equal to the style's NullValue) goes in as the style's
		// DataSourceNullValue; Mono's grid parses it as "", which a number column refuses.
		class Cell : DataGridViewTextBoxCell {
			public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter) {
				if (cellStyle != null && Equals(formattedValue, cellStyle.NullValue))
					return cellStyle.DataSourceNullValue;
				return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
			}
		}

		static bool isEmpty(DataRow row) {
			return Array.TrueForAll(row.ItemArray, v => v == DBNull.Value);
		}

		void table_TableNewRow(object sender, DataTableNewRowEventArgs e) {
			_dirty = true;
		}

		// A new item that goes into the table is already a row of the grid, which Mono's grid would add again.
		void table_RowChanging(object sender, DataRowChangeEventArgs e) {
			if (mono && e.Action == DataRowAction.Add && _bdSrc.Count > 0 && ((DataRowView)_bdSrc[_bdSrc.Count - 1]).Row == e.Row)
				_bdSrc.RaiseListChangedEvents = false;
		}

		void table_Changed(object sender, DataRowChangeEventArgs e) {
			_bdSrc.RaiseListChangedEvents = true;
			if (e.Action == DataRowAction.Add && isEmpty(e.Row))
				BeginInvoke(new Action<DataRow>(dropEmptyRow), e.Row);
			_dirty = true;
		}

		// A new row that the user began to edit and left empty goes into the table empty: once the grid is
		// done, it goes.
		void dropEmptyRow(DataRow row) {
			if (row.RowState == DataRowState.Added && isEmpty(row))
				row.Delete();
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
				// the grid's new row holds no values to copy
				if( dr.IsNewRow ) {
					continue ;
				}
				DataRow copy = dtSrc.NewRow() ;
				foreach( DataGridViewCell c in dr.Cells ) {
					copy[c.ColumnIndex] = c.Value ;
				}
				// add to data table
				dtSrc.Rows.Add(copy) ;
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
            if (cur != null && !(cur.IsNew && isEmpty(cur.Row)))
                _bdSrc.EndEdit();
            DataTable tbl = (DataTable)_bdSrc.DataSource;
            _dapt.Update(tbl);
            _dirty = false;
        }
        #endregion

		private void dataGridView_DragEnter(object sender, DragEventArgs e) {
			e.Effect = DragDropEffects.Copy;
		}

		// Mono's grid makes its columns anew when its handle is created; they take the widths again.
		private void dataGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e) {
			if (_colWidths != null && e.Column.Index < _colWidths.Length)
				e.Column.Width = _colWidths[e.Column.Index] ;
			// columns that data binding adds after the mode was set are not sortable either
			if( (_gridEditMode & EditMode.noSort) == EditMode.noSort ) {
				e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
			}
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
