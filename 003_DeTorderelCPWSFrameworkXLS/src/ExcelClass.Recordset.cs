/*
 * Turns a DataTable into a disconnected ADODB recordset, the form Range.CopyFromRecordset pastes
 * in one call. Each DataColumn becomes a field of the matching ADO type, each DataRow a record; the
 * recordset is handed back positioned on its first record, because CopyFromRecordset copies from
 * the current record to the end.
 */
using System;
using System.Data;
using System.Reflection;
using ADODB;

namespace De.Torderel.CPWS.Framework.XLS
{
    public partial class ExcelClass : IDisposable
    {
        private Recordset ConvertToRecordset(DataTable myData)
        {
            Recordset rs = new Recordset();
            rs.CursorLocation = CursorLocationEnum.adUseClient;
            foreach (DataColumn col in myData.Columns)
                rs.Fields.Append(col.ColumnName, GetAdoType(col.DataType), col.MaxLength > 0 ? col.MaxLength : 4000,
                    FieldAttributeEnum.adFldIsNullable, Missing.Value);

            rs.Open(Missing.Value, Missing.Value, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockOptimistic, -1);
            foreach (DataRow row in myData.Rows)
            {
                rs.AddNew(Missing.Value, Missing.Value);
                for (int i = 0; i < myData.Columns.Count; i++)
                    rs.Fields[i].Value = row[i];
                rs.Update(Missing.Value, Missing.Value);
            }
            if (myData.Rows.Count > 0)
                rs.MoveFirst();
            return rs;
        }

        /// <summary>
        /// ADO field type for a DataColumn type; anything without its own ADO type is kept as text.
        /// </summary>
        private static DataTypeEnum GetAdoType(Type t)
        {
            switch (Type.GetTypeCode(t))
            {
                case TypeCode.Boolean: return DataTypeEnum.adBoolean;
                case TypeCode.Byte: return DataTypeEnum.adTinyInt;
                case TypeCode.Int16: return DataTypeEnum.adSmallInt;
                case TypeCode.Int32: return DataTypeEnum.adInteger;
                case TypeCode.Int64: return DataTypeEnum.adBigInt;
                case TypeCode.Single: return DataTypeEnum.adSingle;
                case TypeCode.Double: return DataTypeEnum.adDouble;
                case TypeCode.Decimal: return DataTypeEnum.adCurrency;
                case TypeCode.DateTime: return DataTypeEnum.adDate;
                default: return DataTypeEnum.adVarWChar;
            }
        }
    }
}
