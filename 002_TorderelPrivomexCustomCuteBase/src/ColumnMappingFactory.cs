/*
 * Pairs source columns with destination columns to build RecordMappings. Two dictionaries, keyed
 * by table name, hold TableDescriptors. They are filled from a server data dictionary through
 * DbHelper.GetDataDictionary, or from a metadata table with table_name, column_name and data_type
 * columns. Filling must come first. The create methods then read mapping rows (herkunfttabelle,
 * zieltabelle, herkunftfeld, zielfeld) and look up the matching source and destination
 * ColumnDescriptors. createRecordMappingList splits consecutive rows into one RecordMapping per
 * target table, and also per source table unless useJoin is set.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Torderel.Privomex.Custom.CuteBase {
    /// <summary>
    ///     The ColumnMappingFactory is done for generating list of columns to be copied.
    ///		It operates with the dbms table columns to determine the possible 
    /// </summary>
    public class ColumnMappingFactory {

        /// <summary>
        /// Table-name keys use the default case-sensitive comparer.
        /// </summary>
        private Dictionary<string, TableDescriptor> _sourceTables;
        private Dictionary<string, TableDescriptor> _destinationTables;

        public ColumnMappingFactory() {
            _sourceTables = new Dictionary<string, TableDescriptor>();
            _destinationTables = new Dictionary<string, TableDescriptor>();
        }


        #region fill sources with metadata

        public void fillSourceByServerInfo(DbHelper srcDb, string srcSchemaName, string[] srcTableNames) {
            fillByServerInfo(_sourceTables, srcDb, srcSchemaName, srcTableNames);
        }

        public void fillSourceByMetaConfig(DataTable dtMetaColumns) {
            fillByMetaConfig(_sourceTables, dtMetaColumns);
        }

        public void fillSourceByMetaConfig(DbHelper db, string sql) {
            DataTable dtMetaColumns = db.GetDataTable(sql);
            fillSourceByMetaConfig(dtMetaColumns);
            dtMetaColumns.Dispose();
        }

        #endregion
        #region fill common "by" services

        /// <summary>
        /// Populate TableDescriptors with informations extracted from a server dictionary
        /// </summary>
        public void fillByServerInfo(Dictionary<string, TableDescriptor> dict, DbHelper db, string schemaName, string[] tableNames) {
            DataTable dt = db.GetDataDictionary(schemaName, tableNames);
            foreach (String tname in tableNames) {
                // A table already in the dictionary is skipped, so a later fill never replaces it.
                if (!dict.ContainsKey(tname)) {
                    // Single quotes are doubled for the DataTable.Select filter, so O'X becomes
                    // 'O''X'. The rows are sorted by ORDINAL_POSITION.
                    DataRow[] drs = dt.Select("TABLE_NAME='" + tname.Replace("'", "''") + "'", "ORDINAL_POSITION");
                    TableDescriptor td = new TableDescriptor(schemaName, tname, drs);
                    dict.Add(tname, td);
                }
            }
            dt.Dispose();
        }
        #endregion

        #region fill destinaton by metadata

        public void fillDestinationByServerInfo(DbHelper dstDb, string dstSchemaName, string[] dstTableNames) {
            fillByServerInfo(_destinationTables, dstDb, dstSchemaName, dstTableNames);
        }

        public void fillDestinationByMetaConfig(DbHelper db, string sql) {
            DataTable dtMetaColumns = db.GetDataTable(sql);
            fillByMetaConfig(_destinationTables, dtMetaColumns);
            dtMetaColumns.Dispose();
        }

        public void fillDestinationByMetaConfig(DataTable dtMetaColumns) {
            fillByMetaConfig(_destinationTables, dtMetaColumns);
        }
        #endregion

        #region common "by" services

        /// <summary>
        ///     Bootstrap column definitions from metadata.
        /// </summary>
        public void fillByMetaConfig(Dictionary<string, TableDescriptor> dict, DataTable dtMetaColumns) {
            // fill source tables from metadata
            foreach (DataRow dr in dtMetaColumns.Rows) {
                // get naming items
                string tablename = "" + dr["table_name"];
                // Concatenating with "" turns a DBNull cell into an empty string rather than
                // throwing.
                string columnname = "" + dr["column_name"];

                // get proper tabledescriptor
                TableDescriptor td = null;
                if (!dict.ContainsKey(tablename)) {
                    // Metadata tables get an empty schema name.
                    td = new TableDescriptor("", tablename);
                    dict.Add(tablename, td);
                } else {
                    td = dict[tablename];
                }

                // When the same column appears twice, the first row wins and the later data_type
                // is ignored.
                if (!td.Columns.Contains(columnname)) {
                    ColumnDescriptor cd = new ColumnDescriptor();

                    cd.ColumnName = columnname;
                    cd.DataType = "" + dr["data_type"];
                    td.AddColumnDescriptor(cd);
                }
            }
        }

        /// <summary>
        /// create mapping of metadata read from table
        /// </summary>
        public RecordMapping createRecordMapping(DataTable dtMetaMapping) {

            // prepare mapping support array
            List<ColumnMapping> clMap = new List<ColumnMapping>();

            foreach (DataRow dr in dtMetaMapping.Rows) {
                // get naming items
                string addrsrc = "" + dr["herkunfttabelle"];
                string addrdst = "" + dr["zieltabelle"];
                string columnsrc = "" + dr["herkunftfeld"];
                string columndst = "" + dr["zielfeld"];

                // The dictionary indexer throws KeyNotFoundException when the table was never
                // filled.
                ColumnDescriptor colsrc = (ColumnDescriptor)_sourceTables[addrsrc].Columns[columnsrc];
                ColumnDescriptor coldst = (ColumnDescriptor)_destinationTables[addrdst].Columns[columndst];

                ColumnMapping cm = new ColumnMapping(colsrc, coldst);

                clMap.Add(cm);
            }

            // ZielName is not set on this single mapping.
            return new RecordMapping(clMap);
        }

        public RecordMapping createRecordMapping(DbHelper db, string sql) {
            DataTable dtMetaMapping = db.GetDataTable(sql);
            RecordMapping rm = createRecordMapping(dtMetaMapping);
            dtMetaMapping.Dispose();
            return rm;
        }


        public RecordMappingList createRecordMappingList(DbHelper db, string sql, bool useJoin) {
            // prepare mapping list

            List<RecordMapping> rmColl = new List<RecordMapping>();
            // Stays null until the first row, so an empty mapping table adds no RecordMapping.
            List<ColumnMapping> clMap = null;

            // load mapping table
            DataTable dtMetaMapping = db.GetDataTable(sql);

            string zielname = null;
            string sourcename = null;
            // Despite its name, lastzielname holds the current row's target table.
            string lastzielname = "";

            foreach (DataRow dr in dtMetaMapping.Rows) {
                // get naming items
                string addrsrc = "" + dr["herkunfttabelle"];
                lastzielname = "" + dr["zieltabelle"];
                string columnsrc = "" + dr["herkunftfeld"];
                string columndst = "" + dr["zielfeld"];

                // Only consecutive rows are grouped, so the query should sort by target and
                // source. With rows A→X, A→X, B→X, A→Y and useJoin true, the groups are X(3) and
                // Y(1); with useJoin false they are X from A, X from B, and Y. On the first row
                // the zielname null test short-circuits before sourcename, which is still null, is
                // used.
                if ((zielname == null || !zielname.Equals(lastzielname))
                    || ((!useJoin) && (!sourcename.Equals(addrsrc)))
                ) {

                    // add the last mapping
                    if (clMap != null) {
                        // Closes the previous group under its own target name before the new one
                        // starts.
                        rmColl.Add(new RecordMapping(clMap) { ZielName = zielname });
                    }

                    // prepare mapping support array
                    clMap = new List<ColumnMapping>();
                    zielname = lastzielname;
                    sourcename = addrsrc;
                }

                TableDescriptor tdSrc, tdDst;
                // TryGetValue leaves the out value null when the table is missing, and the checks
                // below then throw with the missing table's name.
                _sourceTables.TryGetValue(addrsrc, out tdSrc);
                _destinationTables.TryGetValue(lastzielname, out tdDst);

                if (tdSrc == null) {
                    throw new NullReferenceException("Nicht vorhanden: Herkunft-Tabellendefinition " + addrsrc);
                }

                if (tdDst == null) {
                    throw new NullReferenceException("Nicht vorhanden: Ziel-Tabellendefinition " + lastzielname);
                }

                // A missing column is reported with its table and column name.
                ColumnDescriptor cdSrc = (ColumnDescriptor)tdSrc.Columns[columnsrc];
                ColumnDescriptor cdDst = (ColumnDescriptor)tdDst.Columns[columndst];

                if (cdSrc == null) {
                    throw new NullReferenceException("Nicht vorhanden: Herkunft-Spaltendefinition " + addrsrc + "." + columnsrc);
                }
                if (cdDst == null) {
                    throw new NullReferenceException("Nicht vorhanden: Ziel-Spaltendefinition " + lastzielname + "." + columndst);
                }


                ColumnMapping cm = new ColumnMapping(cdSrc, cdDst);
                clMap.Add(cm);
            }

            dtMetaMapping.Dispose();

            // add the last mapping
            if (clMap != null) {
                // Adds the last group, which the loop never closes itself.
                rmColl.Add(new RecordMapping(clMap) { ZielName = zielname });
            }

            return new RecordMappingList(rmColl);
        }
        #endregion
    }
}
