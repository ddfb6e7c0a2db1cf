/*
 * Holds the metadata of one table column: its name, position, data type, scale, maximum length,
 * nullability and primary-key flags and order, plus a reference back to its owning
 * TableDescriptor.
 */
namespace Torderel.Privomex.Custom.CuteBase {
    /// <summary>
    /// Description of a single table - column
    /// </summary>
    public class ColumnDescriptor {
        private string _columnName;
        private int _colOrder;
        private string _dataType;
        private int _numScale;
        private int _maxLength;
        private bool _isPrimaryKey;
        private int _pkOrder;
        private bool _isNullable;
        private TableDescriptor _table;

        public TableDescriptor TableDescriptor { get { return _table; } set { _table = value; } }
        public string ColumnName { get { return _columnName; } set { _columnName = value; } }
        public string DataType { get { return _dataType; } set { _dataType = value; } }
        public bool IsNullable { get { return _isNullable; } set { _isNullable = value; } }
        public bool IsPrimaryKey { get { return _isPrimaryKey; } set { _isPrimaryKey = value; } }
        public int MaxLength { get { return _maxLength; } set { _maxLength = value; } }
        public int NumScale { get { return _numScale; } set { _numScale = value; } }
        /// <summary>
        /// ColumnOrdinal and PkOrdinal are stored in _colOrder and _pkOrder.
        /// </summary>
        public int ColumnOrdinal { get { return _colOrder; } set { _colOrder = value; } }
        public int PkOrdinal { get { return _pkOrder; } set { _pkOrder = value; } }
    }
}
