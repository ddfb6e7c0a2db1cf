/*
 * Builds readers that turn XML record nodes into insert statements, driven by metadata rows from
 * the import tables. NodeSetReaderFactory caches one NodeSetReader per source id; each reader
 * wraps a NodeMappingSet, which loads every enabled column mapping of that id as a NodeMapping.
 * readSegment returns one value per mapping in mapping order, validate checks a single value
 * against its mapping's rules, and GetInsertSql fills the reader's insert template with those
 * values by position. The file also declares the logging contract and the severity, facility and
 * edit-mode enums.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Torderel.Privomex.Custom.CuteBase {
	#region Log
	public enum Severity {
		/// <summary>
		/// AUDIT has the lowest number, below DEBUG.
		/// </summary>
		AUDIT = -1,
		DEBUG = 5,
		INFO = 10,
		WARNING = 20,
		ERROR = 30,
		FATAL = 40,
		PANIC = 50,
		Null = 0,
		Information = INFO,
		Info = INFO,
		SEVERITY_INFO = INFO,
		Warning = WARNING,
		Warn = WARNING,
		Error = ERROR,
		Fail = ERROR
	}

	public enum Facility {
		/// <summary>
		/// Values are powers of two, so facilities can be combined as bits.
		/// </summary>
		USER = 1,
		SERVICE = 2,
		DEVELOPER = 4,
		AUDIT = 8,
		/// <summary>
		/// The program's own messages go to the user; the log views show facility 1.
		/// </summary>
		APPLICATION = USER,
		PBU_TORDEREL = USER,
		Fibudtv_Import = USER,
		Bca_Common = USER,
		FACILITY_RUN = SERVICE
	}

	public interface ILog {
		Severity MinSeverity { get; set; }
		void WriteLine(string msg);
		string Info(string msg);
		string Info(object sender, string method, string msg);
		string Info(object sender, string method, Exception ex, string msg);
		
		string Debug(string msg);
		string Debug(object sender, string method, string msg);
		string Debug(object sender, string method, Exception ex, string msg);
		
		string Warning(string msg);
		string Warning(object sender, string method, string msg);
		string Warning(object sender, string method, Exception ex, string msg);
		
		string Error(string msg);
		string Error(object sender, string method, Exception ex);
		string Error(object sender, string method, Exception ex, string msg);
		
		string Fatal(string msg);
		string Fatal(object sender, string method, Exception ex, string msg);
		
		string Panic(string msg);
		string Panic(object sender, string method, Exception ex, string msg);
		
		void AddListener(System.Diagnostics.TraceListener tl);
		void RemoveListener(System.Diagnostics.TraceListener tl);
	}
	#endregion Log

	/// <summary>
	/// Values after view are distinct bits and can be combined.
	/// </summary>
	public enum EditMode {
		view = 0,
		select = 1,
		edit = 2,
		modal = 4,
		rowNumbers = 8,
		noSort = 16,
		export = 32,
		clipCopyHeader = 64,
		print = 128,
		AllowAddRows = 256,
		AddToOpenFormsList = 512,
		ShowAlways = select | 1024,
		Delete = 2048,
		None = view,
		Query = view,
		signalSelect = select,
		editable = edit,
		AllowChangeValues = edit,
		LockLayout = modal,
		BatchInsert = edit | 4096
	}

	#region mapping
	/// <summary>
	/// One XML-to-column mapping, holding the rules used by validate and the source details used by
	/// readSegment.
	/// </summary>
	public class NodeMapping {
		public string srcNode;
		public string srcType;
		public string dstType;
		public string relPath;
		public string dstField;
		public int required;
		public string min_value;
		public string max_value;
		public string custom_check;
		public string lohn_feld_id;
		public string absPath;
		public bool isSelector;
		public bool isDeletor;
		public int sort_rank;

		/// <summary>
		/// Parsed bounds; they stay zero when no bound is set.
		/// </summary>
		private int _imin;
		private int _imax;
		private decimal _dmin, _dmax;

		#region getter
		public int MinInt { get { return _imin; } }
		public int MaxInt { get { return _imax; } }
		public decimal MinDecimal { get { return _dmin; } }
		public decimal MaxDecimal { get { return _dmax; } }

		#endregion getter

		#region MetaMap
		/// <summary>
		/// Selektion zum Einlesen der Metamap zu einem source-node.
		/// </summary> 
		public static string GetMetaSelect(string srcId) {
			// Single quotes in srcId are doubled and null becomes empty before it is placed in the
			// literal. The select list order is relied on by the NodeMapping constructor, which
			// reads columns by position.
			return " select "
				+ "     t.src_id, dest_table, dest_column, required "
				+ " ,   node_name, node_type, data_type, rel_xpath "
				+ " ,	min_value, max_value, custom_check, lohn_feld_id "
				+ " ,	TORDEREL.f_sap_metaabsolutePath(t.src_id) absolute "
				+ " ,	is_selektor, update_sort_rank, is_deletor "
				+ " from "
				+ "     TORDEREL.u_sdl_sap_meta_import_tables t "
				+ " inner join "
				+ "     TORDEREL.u_sdl_sap_meta_import_columns c "
				+ " on "
				+ "     t.src_id = c.src_id "
				+ " where "
				+ "     t.src_id = '" + (srcId ?? "").Replace("'", "''") + "'" 
				+ " and t.enabled = 1 "
				+ " and c.enabled = 1 ";
		}

		#endregion MetaMap


		/// <summary>
		/// Columns are read by index 2 to 15 in the select order of GetMetaSelect, so the two must
		/// be changed together.
		/// </summary>
		public NodeMapping(System.Data.DataRow drNodeMap) {
			this.srcNode = (string)drNodeMap[4];
			this.srcType = (string)drNodeMap[5];
			this.dstType = DbHelper.Nz(drNodeMap[6], "varchar");
			this.relPath = DbHelper.Nz(drNodeMap[7], "");
			this.dstField = DbHelper.Nz(drNodeMap[2], null);
			this.required = DbHelper.Nn(drNodeMap[3], 0);
			this.min_value = DbHelper.Nz(drNodeMap[8], null);
			this.max_value = DbHelper.Nz(drNodeMap[9], null);
			this.custom_check = DbHelper.Nz(drNodeMap[10], null);
			this.lohn_feld_id = DbHelper.Nz(drNodeMap[11], null);
			this.absPath = DbHelper.Nz(drNodeMap[12], null);
			this.isSelector = ((DbHelper.Nn(drNodeMap[13], 0)) != 0);
			this.sort_rank = DbHelper.Nn(drNodeMap[14], 0);
			this.isDeletor = ((DbHelper.Nn(drNodeMap[15], 0)) != 0);

			// For varchar the bounds are lengths, for int they are values. int.Parse throws on a
			// bound that is not an integer, which stops the whole mapping set from loading.
			if ("int".Equals(dstType) || "varchar".Equals(dstType)) {
				if (this.min_value != null) _imin = int.Parse(this.min_value);
				if (this.max_value != null) _imax = int.Parse(this.max_value);
			}
			if ("decimal".Equals(dstType)) {
				// decimal.Parse follows the current culture, so the decimal separator in the
				// metadata must match it.
				if (this.min_value != null) _dmin = decimal.Parse(this.min_value);
				if (this.max_value != null) _dmax = decimal.Parse(this.max_value);
			}
		}

		/// <summary>
		///  returns false and a message to the user if the v is not valid according to the metadata.
		/// </summary>
		/// <param name="v"></param>
		/// <returns></returns>
		public bool validate(string v, out string msg) {
			// A null value fails any required field, whatever its type.
			if (this.required != 0 && v==null) {
				msg = "Erforderliches Feld '" + this.srcNode + "' ist nicht gefüllt"; 
				return false;
			}
			if ("varchar".Equals(dstType)) {
				if (required!=0) {
					// Also rejects an empty string for required varchar fields, which the null
					// check above lets through.
					if (string.IsNullOrEmpty(v ?? "")) {
						msg = "Erforderliches Feld '" + this.srcNode + "' ist nicht gefüllt"; 
						return false;
					}
				}
				if (min_value != null && v==null) {
					msg = "Wert '" + v + "' in Feld '" + this.srcNode + "' ist kürzer als Mindestlänge " + min_value; 
					return false;
				}
				// Example: min "2", max "5": "a" fails as too short, "abc" passes, "abcdef" fails
				// as longer than 5.
				if (min_value != null && v!=null && v.Length < this.MinInt) {
					msg = "Wert '" + v + "' in Feld '" + this.srcNode + "' ist kürzer als Mindestlänge " + min_value; 
					return false;
				}
				if (max_value != null && v!=null && v.Length > this.MaxInt) {
					msg = "Wert '" + v + "' in Feld '" + this.srcNode + "' ist länger als Maximallänge " + max_value; 
					return false;
				}
			}
			int iv;
			if ("int".Equals(dstType)) {
				// int.TryParse fails on null as well as on non-numeric text.
				if (!int.TryParse(v, out iv)) {
					msg = "Wert '" + v + "' in Feld '" + this.srcNode + "' muss ganzzahlig sein."; 
					return false;
				}
				if (this.min_value != null && v==null) {
					msg = "Wert '" + v + "' in Feld '" + this.srcNode + "' ist kleiner als Untergrenze " + min_value; 
					return false;
				}
				// Example: min "1", max "12": "13" fails the upper bound, "0" the lower bound.
				if (this.min_value != null && v!=null && iv<this.MinInt) {
					msg = "Wert '" + v + "' in Feld '" + this.srcNode + "' ist kleiner als Untergrenze " + min_value; 
					return false;
				}
				if (this.max_value != null && v != null && iv > this.MaxInt) {
					msg = "Wert '" + v + "' in Feld '" + this.srcNode + "' ist größer als Obergrenze " + max_value; 
					return false;
				}
			}
			decimal dv;
			if ("decimal".Equals(dstType)) {
				if (!decimal.TryParse(v, out dv)) {
					msg = "Wert '" + v + "' in Feld '" + this.srcNode + "' muss eine Dezimalzahl sein."; 
					return false;
				}
				if (this.min_value != null && v==null) {
					msg = "Wert '" + v + "' in Feld '" + this.srcNode + "' ist kleiner als Untergrenze " + min_value; 
					return false;
				}
				if (this.min_value != null && v != null && dv < this.MinDecimal) {
					msg = "Wert '" + v + "' in Feld '" + this.srcNode + "' ist kleiner als Untergrenze " + min_value; 
					return false;
				}
				if (this.max_value != null && v != null && dv > this.MaxDecimal) {
					msg = "Wert '" + v + "' in Feld '" + this.srcNode + "' ist größer als Obergrenze " + max_value; 
					return false;
				}
			}
			// Covers every type ending in "datetime". A null date passes; other values must parse
			// in day-first form.
			if (dstType.EndsWith("datetime")) {
				DateTime dt;
				if (v != null && !StringUtil.TryParseDateDdMmYyyy(v, out dt)) {
					msg = "Wert '" + v + "' in Feld '" + this.srcNode + "' ist kein gültiges Datum"; 
					return false;
				}
			}
			msg = null;
			return true;
		}


	}
	
	/// <summary>
	/// Loads all enabled mappings for one source id in a single query; the first row's dest_table
	/// is used as the target table.
	/// </summary>
	public class NodeMappingSet {
		NodeMapping[] _nodeMappings;
		string _nodeSetId;
		string _destTableName;

		public NodeMappingSet(DbHelper db, string nodeSetId) {
			_nodeSetId = nodeSetId;
			string sql = NodeMapping.GetMetaSelect(nodeSetId);
			System.Data.DataTable tNodeMap = db.GetDataTable(sql);
			int mapN = tNodeMap.Rows.Count;
			// Zero rows throw, so every set holds at least one mapping, which NodeSetReader relies
			// on.
			if (mapN == 0) {
				throw new Exception("Keine Meta-Informationen zum Einlese-Bereich '" + nodeSetId + "'");
			}
			_destTableName = (string)tNodeMap.Rows[0][1];
			_nodeMappings = new NodeMapping[mapN];
			for (int i=0; i<mapN; i++) {
				_nodeMappings[i] = new NodeMapping(tNodeMap.Rows[i]);
			}
		}

		#region getter
		public NodeMapping[] NodeMappings { get { return _nodeMappings; } }
		public string NodeSetId { get { return _nodeSetId; } }
		public string DestTableName { get { return _destTableName; } } 
		#endregion getter
	}

	public class NodeSetReader {

		NodeMappingSet _nodeMappingSet;
		string _insertSqlTemplate;
		string _countSqlTemplate;
		string _updateSqlTemplate;
		/// <summary>
		/// Read only in the constructor, so setting DbSchemaName afterwards does not change the
		/// templates already built.
		/// </summary>
		string _dbSchemaName = "TORDEREL"; // default 
		
		public NodeMappingSet NodeMappingSet { get { return _nodeMappingSet; } }
		
		public string DbSchemaName { 
			get { return _dbSchemaName;} 
			set { _dbSchemaName = value; }
		}

		/// <summary>
		/// Builds the SQL templates once. Example with mappings NAME (selector), NR and DAT
		/// (selector): columns "NAME,NR,DAT", values "{0},{1},{2}", set clause
		/// "NAME={0},NR={1},DAT={2}", where clause "NAME={0} AND DAT={2}".
		/// </summary>
		public NodeSetReader(NodeMappingSet nodeMappingSet) {
			this._nodeMappingSet = nodeMappingSet;
			int mapN = this._nodeMappingSet.NodeMappings.Length;
			StringBuilder colNames = new StringBuilder();
			StringBuilder colRefs = new StringBuilder();
			StringBuilder update = new StringBuilder();
			StringBuilder sqlWhere = new StringBuilder();
			for (int i=0; i<mapN; i++) {
				colNames.Append(",");
				NodeMapping nm = this._nodeMappingSet.NodeMappings[i];
				colNames.Append(nm.dstField);
				// Placeholder index equals mapping position, so the values array must keep mapping
				// order.
				string colRef = "{" + i + "}";
				colRefs.Append(",");
				colRefs.Append(colRef);
				update.Append(",");
				update.Append(nm.dstField);
				update.Append("=" + colRef);
				if (nm.isSelector) {
					sqlWhere.Append(" AND ");
					sqlWhere.Append(nm.dstField);
					// Selector placeholders take the mapping position too, so one values array
					// fills set and where clause.
					sqlWhere.Append("=" + colRef);
				}
			}
			// Each builder starts with a leading comma, removed here; with no mappings Remove
			// would throw.
			colNames.Remove(0,1);
			colRefs.Remove(0,1);
			update.Remove(0,1);
			// Strips the leading " AND " of the first selector.
			if (sqlWhere.Length>0) sqlWhere.Remove(0,5);

			this._insertSqlTemplate = "insert into " + _dbSchemaName + "." 
					+ this._nodeMappingSet.DestTableName 
					+ " ( " + colNames.ToString() + ") " 
					+ " values "
					+ " ( " + colRefs.ToString() + ") ";
			this._countSqlTemplate = " select count(*) anz " 
					+ " from " + _dbSchemaName + "." + this._nodeMappingSet.DestTableName;
			if (sqlWhere.Length>0) 
				_countSqlTemplate += " where \t\t  " + sqlWhere.ToString();
			this._updateSqlTemplate = " update " + _dbSchemaName + "." 
					+ this._nodeMappingSet.DestTableName 
					+ " set " + update.ToString();
			if (sqlWhere.Length>0) 
				_updateSqlTemplate += " where \t\t  " + sqlWhere.ToString();
		}

		/// <summary>
		/// reads the attributes of the given node (container node of the set)
		/// </summary>
		/// <param name="navigator"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		public string[] readSegment(System.Xml.XPath.XPathNavigator navigator, Dictionary<string, string> context) {	
			// A null navigator returns null instead of an array.
			if (navigator == null) {
				return null;
			}
			int mapN = this._nodeMappingSet.NodeMappings.Length;
			string[] values = new string[mapN];
			string srcNode = "";
			string srcType = "";
			string v = "";
			try {
				for (int i=0; i<mapN; i++) {
					string value = null;
					NodeMapping nm = this._nodeMappingSet.NodeMappings[i];
					string colName = nm.dstField;
					srcNode = nm.srcNode;
					srcType = nm.srcType;
					// srcNode, srcType and v record the current field so the wrapped exception can
					// name it; v keeps "(ungesetzt)" if the read itself fails.
					v = "(ungesetzt)";
					// Type "A" reads an attribute and "E" an element; any other type leaves the
					// value null.
					if ("A".Equals(nm.srcType)) {
						value = XmlHelper.GetAttrValue(navigator, nm.srcNode, nm.relPath);
					}
					if ("E".Equals(nm.srcType)) {
						// A relPath starting with ':' takes the value from the context dictionary
						// by srcNode; a missing key throws and is reported as a read error.
						if (nm.relPath.Length>0 && nm.relPath[0]==':') {
							value = context[nm.srcNode];
						} else {
							value = XmlHelper.GetElemValue(navigator, nm.srcNode, nm.relPath);
						}
					}
					v=value;
					// Year-first date values are turned into the current culture's short date
					// string; values that do not parse are passed on unchanged.
					if (nm.dstType.EndsWith("datetime")) {
						value = this.makeDateString(value);
					}
					values[i] = value;
				}
			} catch (Exception ex) {
				throw new Exception("Fehler beim Einlesen aus Feld '" + srcNode + "' Typ '" + srcType + "' Wert='" + v + "'", ex);
			}
			return values;
		}

		/// <summary>
		/// stellt ein formatiertes Datum aus einem string her, der wie ISO8601 aufgebaut ist. 
		/// </summary>
		/// <param name="v">der Wert in einem der XML-Datum-Formate</param>
		/// <returns></returns>
		private string makeDateString(string v) {
			// Null or empty becomes null, so the field is stored as an unset value.
			if (string.IsNullOrEmpty(v)) return null;
			DateTime dt;
			if (StringUtil.TryParseDateYyyyMmDd(v, out dt)) {
				return dt.ToShortDateString();
			} else {
				return v;
			}
		}

		/// <summary>
		/// Holt den Insert-SQL zu einem Container mit Werttuple.
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		public string GetInsertSql(string[] values) {
			// Overwrites the caller's array in place, so calling this twice on one array converts
			// the values twice.
			int mapN = this._nodeMappingSet.NodeMappings.Length;
			for (int i=0;i<mapN; i++) {
				values[i] = DbHelper.GetStrSql(values[i]);
			}
			// Values are substituted by position into the insert template built in the
			// constructor.
			return String.Format(_insertSqlTemplate, values);
		}

	
	}
	
	public class NodeSetReaderFactory {
		private DbHelper _db;
		private Dictionary<string,NodeSetReader> _readerDict;

		public NodeSetReaderFactory(DbHelper db) {
			_db = db;
			_readerDict = new Dictionary<string, NodeSetReader>();
		}

		/// <summary>
		/// Hole einen Reader zum Einlesen eines Container-Sets. Die Metainformationen werden einmalig eingelesen. Danach wird immer der gleiche Reader geliefert.
		/// </summary>
		/// <param name="nodeSetId">die eindeutige Id der Einleseklasse. Entspricht dem src_id der u_sdl_sap_meta_import_tables</param>
		/// <returns></returns>
		public NodeSetReader GetNodeSetReader(string nodeSetId) {
			// A reader is built once per id and reused; a null id throws in ContainsKey.
			if (this._readerDict.ContainsKey(nodeSetId)) 
				return _readerDict[nodeSetId];
			// If loading the metadata throws, nothing is cached, and the next call tries again.
			NodeMappingSet mappingSet = new NodeMappingSet(_db, nodeSetId);
			NodeSetReader reader = new NodeSetReader(mappingSet);
			_readerDict[nodeSetId] = reader;
			return reader;
		}

	}

	#endregion
}
