using System;
using System.Collections.Generic;

namespace Torderel.Privomex.Custom.CuteBase {
    public class RecordMappingList {
        private RecordMapping[] _recordMappings;
        public RecordMapping[] RecordMappings { get { return _recordMappings; } set { _recordMappings = value; } }

        public RecordMappingList(List<RecordMapping> mapList) {
            _recordMappings = new RecordMapping[mapList.Count];
            mapList.CopyTo(_recordMappings);
        }
    }

    /// <summary>
    /// In this class the individual column mappings are bundled together.
    /// It is the hierarchie root from the runtime mapping point of view.
    /// Each record will all left mapping records will be collected and pushed into a transaction.
    /// The selection strategy will be also found here.
    /// </summary>
    public class RecordMapping {
        private string _zielName;                       // target tablename
        private string _satzArtNr;                      // satzart (u.153)
        private string _datenKategorie;                 // data category (lohnkonto,..)
        private ColumnMapping[] _columnMapping;         // all columnmappings of this RecordMapping
        private string _selectStatement;                // narrowing Select succeeding 'from 'tablename' where'.
        // used in transfer records from torderel privomex mdf to cute sql
        private string _satzbeschreibung;               // satzbeschreibung (description)

        public RecordMapping(List<ColumnMapping> mapList) {
            _columnMapping = new ColumnMapping[mapList.Count];
            mapList.CopyTo(_columnMapping);
        }

        public string ZielName { get { return _zielName; } set { _zielName = value; } }
        public string SatzArtNr { get { return _satzArtNr; } set { _satzArtNr = value; } }
        public string DatenKategorie { get { return _datenKategorie; } set { _datenKategorie = value; } }
        public ColumnMapping[] ColumnMappings { get { return _columnMapping; } set { _columnMapping = value; } }
        public string SelectStatement { get { return _selectStatement; } set { _selectStatement = value; } }
        public string Satzbeschreibung { get { return _satzbeschreibung; } set { _satzbeschreibung = value; } }
    }

    /// <summary>
    ///     Immutable record mapping description.
    ///		This collects informations that are mandatory for the runtime mapping process.
    /// </summary>
    public class ColumnMapping {
        private string _id;                             // name of the datafeed and name of the mapping loop (hrvg)
        private int _order;                             // order of execution (e.g. 153-begin, 153-end,..)
        private ColumnDescriptor _cdSrcColumn;          // ColumnDescriptor of source column (represents the complete description of a table column)
        private ColumnDescriptor _cdDstColumn;          // ColumnDescriptor of destination column

        public ColumnMapping() {
        }

        /// <summary>
        /// ColumnMapping - giving both details as arguments.
        /// </summary>
        /// <param name="cdSrc">ColumnDescriptor of Origin, bootstrapped from a previous ColumnMappingFactory</param>
        /// <param name="cdDst">ColumnDescriptor of Destination, bootstrapped from previous ColumnMappingFactory</param>
        public ColumnMapping(ColumnDescriptor cdSrc, ColumnDescriptor cdDst) {
            _cdSrcColumn = cdSrc;
            _cdDstColumn = cdDst;
        }
        public string Id { get { return _id; } set { _id = value; } }
        public int Order { get { return _order; } set { _order = value; } }
        public ColumnDescriptor SourceColumn { get { return _cdSrcColumn; } set { _cdSrcColumn = value; } }
        public ColumnDescriptor DestColumn { get { return _cdDstColumn; } set { _cdDstColumn = value; } }
    }
}
