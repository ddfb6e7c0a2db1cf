/*
 * Loads a bookkeeping export text file into the staging table u_sdl_fibu_import, then converts
 * every staged row into one or two posting rows in u_sdl_fibu_export. Execute reads the file,
 * detects the layout from field counts, splits each line into parallel name and constraint arrays,
 * saves the rows through an SqlDataAdapter, and then runs ConvertInternal and CalcCheckSums.
 * ReloadConvert repeats only the conversion, on rows that are already staged. The layout flag and
 * the chosen name and constraint arrays are shared state: DetermineSourceFormat must set them
 * before ImportLine, ValidateColumns or CalcCheckSums run. The adapters built in Prepare must
 * exist before any Update call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Globalization;
using System.Text;
using System.IO;


using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv.All;

namespace Torderel.Privomex.Custom.SapConv.Engine.Finance {
	/// <summary>
	/// Zum einlesen von Debitoren- beziehungsweise Kreditorendaten im OPOS Format.
	/// Die Datenherkunft ist FiBu-klassisch. D.h. die Soll und Haben Buchungen sind
	/// in jeweils einer eigenen Zeile enthalten, das Feld SHKZ bestimmt welche Zeile
	/// im Kontenplan eingetragen wird, bzw. eine SALDO-Konto hat.
	/// Formatbeschreibung der Schnittstelle Auftraggeber/Steuerberater gemäß TORDEREL
	/// TORDEREL-Schnittstelle 5.3 Quellsystem/Vertrieb Teilmodul Fibu
	/// </summary>
	public class FibuDtvReader : EngineBase {

		// Hilfsdaten:
		// Fibu/Import Data holder
		private DataSet _SetImportFibu = null;
		// Fibu/Export Data holder
		private DataSet _SetExportFibu = null;

		// Import Fibu
		private DataTable _TblImport = null;
		// Export Fibu
		private DataTable _TblExport = null;

		// internes csv Konvertierungsprogramm
		private CsvParser _csp;

		// DataAdapter Slots:
		// Data Adapter für Datategenerator
		private SqlDataAdapter _DaptImport = null;
		/// <summary>
		/// Writes new export rows back to the table. It is rebuilt in SetupExportDataSetSql and
		/// flushed after every converted source row.
		/// </summary>
		private SqlDataAdapter _DaptExport = null;
		/// <summary>
		/// Text that replaces inner blanks of cost centres in cvtKostSpaces. When it is null or
		/// empty, the cost centre is only trimmed.
		/// </summary>
		private string _costSpaceReplace = null;

		/// <summary>
		/// Prepended to the account in cvtAccount. Together with _accountSuffix it can push the
		/// account over the 16-character limit.
		/// </summary>
		private string _accountPrefix;
		private string _accountSuffix;
		/// <summary>
		/// Set by either DetermineSourceFormat overload. It decides whether two header lines are
		/// skipped, which amount fields ConvertLine reads, and which check-sum query runs.
		/// </summary>
		private bool _isFormat88;

		/// <summary>
		/// Point at one of the 86, 88 or 88Format7 array pairs. Index i of the names and index i of
		/// the constraints describe the same source position.
		/// </summary>
		private string[] _importColConstraints;
		private string[] _importColNames;

		#region properties
		/// <summary>
		/// Exposes the in-memory import buffer. It is replaced each time a SetupImportDataSet
		/// overload runs, so references held by callers go stale after Prepare or ReloadConvert.
		/// </summary>
		public DataTable ImportTable {
			get {
				return _TblImport;
			}
		}

		public DataTable ExportTable {
			get {
				return _TblExport;
			}
		}

		public string CostSpaceReplace {
			get { return _costSpaceReplace; }
			set { _costSpaceReplace = value; }
		}

		/// <summary>
		/// Changing this after construction affects later conversions. When true, the S/H indicator
		/// from the file is inverted before it is written to credit_debit.
		/// </summary>
		public bool SwitchSign {
			get { return _switchSign; }
			set { _switchSign = value; }
		}

		public String AccountPrefix {
			get { return _accountPrefix; }
		}

		public String AccountSuffix {
			get { return _accountSuffix; }
		}

		/// <summary>
		/// Positions of a split 86 line. The first twelve entries come from the file, and an empty
		/// name means that field is dropped by StoreRowToDs. The last five are not read from the
		/// file: ImportLine appends bnr, mnr, "EUR", company id and the line number, which land in
		/// bnr, mnr, wkz, company_id and zeile_nr.
		/// </summary>
		private string[] _importColNames86 = new string[] {
				"umsatz_shkz", "",
				"gegenkonto", "yyyymm", "beleg2", "ddmm",
				"konto", "kost1", "kost2",
				"menge","",
				"hinweis",
				"bnr","mnr", "wkz", "company_id","zeile_nr"
				};
		/// <summary>
		/// Constraint codes: "M" means the field must not be empty, "N" means it must parse as
		/// decimal, and null means no check. Here umsatz_shkz and konto are mandatory, and
		/// gegenkonto and yyyymm are mandatory and numeric. The array has one entry fewer than the
		/// names, so zeile_nr is never checked.
		/// </summary>
		private string[] _importColConstraints86 = new string[] {
				"M",null,
				"MN","MN",null,null,
				"M",null,null,
				null,null,null,
				null,null,null,null
				};

		/// <summary>
		/// Mapping for 88 data rows, which follow two header lines. Amount and indicator arrive in
		/// separate fields (umsatz, s_h), and konto comes before gegenkonto. The trailing five
		/// names are filled from the import parameters and the line number, as in the 86 layout.
		/// </summary>
		private string[] _importColNames88 = new string[] {
				"umsatz" ,	"s_h" ,	"",	"",	"",	"",	"konto" ,"gegenkonto" ,"",	"ddmm" ,	"yyyymm" ,	"beleg2" ,	"",
				"hinweis" ,	"" ,	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",
				"kost1" ,	"kost2" ,"menge",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",
				"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",
				"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",
				"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",
				"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"bnr" , "mnr" ,"wkz" ,	"company_id"	,"zeile_nr"
				};

		/// <summary>
		/// Same codes as the 86 constraints: umsatz mandatory numeric, s_h mandatory, gegenkonto
		/// mandatory numeric, yyyymm mandatory. The remaining positions are unchecked.
		/// </summary>
		private string[] _importColConstraints88 = new string[] {
				"MN", "M",	null,	null,	null,	null,
				null,	"MN",	null,	null,	"M",null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,	null,	null,	null,	null,	null,	null,	null,	null,	null,
				null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,
				null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,
				null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,
				null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,
				null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null
				};

		/// <summary>
		/// Wider 88 variant, chosen when the second file line has 119 fields. Only the number of
		/// unused positions before the trailing five differs.
		/// </summary>
		private string[] _importColNames88Format7 = new string[] {
				"umsatz" ,	"s_h" ,	"",	"",	"",	"",	"konto" ,"gegenkonto" ,"",	"ddmm" ,	"yyyymm" ,	"beleg2" ,	"",
				"hinweis" ,	"" ,	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",
				"kost1" ,	"kost2" ,"menge",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",
				"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",
				"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",
				"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",
				"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",
				"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"",	"bnr" , "mnr" ,"wkz" ,	"company_id"	,"zeile_nr"
				};

		private string[] _importColConstraints88Format7 = new string[] {
				"MN", "M",	null,	null,	null,	null,
				null,	"MN",	null,	null,	"M",null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,null,	null,	null,	null,	null,	null,	null,	null,	null,	null,
				null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,
				null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,
				null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,
				null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null,	null
				};

		/// <summary>
		/// Passed as the fourth import parameter, so every staged row carries it in company_id.
		/// </summary>
		private string _companyId = "";

		/// <summary>
		/// Default value only. initializeMemberCache overwrites it from the parameters.
		/// </summary>
		private bool _switchSign = true;
		/// <summary>
		/// Enables the counter-posting in ConvertLine for a first-seen account or for the split
		/// account. SplitAllEntries adds the counter-posting regardless of this flag.
		/// </summary>
		private bool _voraussBeitragSchuld = true;
		#endregion properties
		#region construction

		/// <summary>
		/// Both access checks must pass, or a HumanException with code 12002 is thrown before the
		/// parameters are cached. Prepare(reuse) then builds both adapters and clears the export
		/// table. It clears the import table too, unless reuse is true, so ReloadConvert can still
		/// find the staged rows.
		/// </summary>
		public FibuDtvReader( FibuEnvironment fibuEnv, bool reuse ) :base( fibuEnv )
		{
			// check if this entitiy is available in nutzer control
			if( !Common.Nuko.CheckOB( _bnr, _mnr, "P0000134", "0101" )
				|| !Common.Nuko.CheckOB( _bnr, _mnr, AppConsts.PRIVOMEX_PARENT_ID, "0101" ) )
				throw new HumanException( "Die Berater / Mandantennummer " + _bnr + "/" + _mnr + " ist durch die Nutzungskontrolle gesperrt.", 12002 );

			// cache environment variables
			initializeMemberCache( fibuEnv );

			// prepare
			Prepare( reuse );
		}

		#endregion construction
		#region methods

		/// <summary>
		/// cache environment variables
		/// </summary>
		private void initializeMemberCache( FibuEnvironment fibuEnv ) {

			// Caches the environment in the EngineBase fields. Later methods read _dbVert, _log,
			// _bnr and _mnr from these fields instead of from fibuEnv.
			_fibuEnv = fibuEnv;
			_dbVert = _fibuEnv.dbVert;
			_log = _fibuEnv.log;

			// Prm :: Berater
			_bnr = _fibuEnv.Parameter.Berater;

			// Prm :: Mandant
			_mnr = _fibuEnv.Parameter.Mandant;

			// Prm :: Company Id
			_companyId = _fibuEnv.Parameter.SapCompanyId;

			// Prm :: Richtung des Buchungssatzes einfügen
			_switchSign = _fibuEnv.Parameter.SwitchSign;

			// Prm :: Wies sind die Kostenleerstellen umzuwandeln?
			_costSpaceReplace = _fibuEnv.Parameter.CostSpaceReplace;

			// Prm :: Wie ist der Konto-Prefix anzuheften?
			_accountPrefix = fibuEnv.Parameter.AccountPrefix;

			// Prm :: Wie ist der Konto-Suffix anzuheften?
			_accountSuffix = fibuEnv.Parameter.AccountSuffix;

			// Copied once here, so a parameter change after construction has no effect on
			// ConvertLine.
			_voraussBeitragSchuld = fibuEnv.Parameter.VoraussBeitragSchuld;

			// CSV-Zerlegen
			_csp = new CsvParser();
		}


		/// <summary>
		/// this is the beast client method.
		/// carefully take care what you  modify here.
		/// </summary>
		public Result Execute() {

			// Holds the name of the current stage. Each progmark call assigns it through its out
			// parameter, and the outer catch puts it into the failure message.
			string progmarker = "";
			try {

				// Importdateiname
				string importFileName = _fibuEnv.Parameter.ImportFileName;
				// Berater
				_bnr = _fibuEnv.Parameter.Berater;
				// Mandant
				_mnr = _fibuEnv.Parameter.Mandant;

				// for global trace
				_trk.setTrack( _fibuEnv.Parameter.SessionId, "FinanceImport", _bnr, _mnr, 0, "" );
				// The steps below must run in order: clear old data, read the file, detect the
				// format, stage the lines, save them, convert, and compute the totals.
				_trk.addTrack( "Importdatei:" + importFileName );

				// Deletes every u_sdl_protokoll row with grad above -1. Prepare(false) then
				// rebuilds the adapters and empties both staging tables, even if the constructor
				// reused them.
				progmark( out progmarker, "Puffer räumen" );
				// delete uploaded file history
				_dbVert.ExecuteStmt( "delete from u_sdl_protokoll where grad > " + (int)Severity.AUDIT );
				Prepare( false );

				progmark( out progmarker, "Text zerlegen" );
				// Hole alle Quellzeilen
				string[] srcLines = this.ReadTextFile( importFileName );

				// bessere Lesbarkeit
				_fibuEnv.CountRecordsCreated = 0;
				// Both counters are reset before the format check, so the summary reflects only
				// this run, even when that check stops it.
				_fibuEnv.CountLinesSrcGelesen = 0;

				// checksummen
				_fibuEnv.ckSumsSoll = 0;
				_fibuEnv.ckSumsHabn = 0;
				_fibuEnv.ckSamtCred = 0;
				_fibuEnv.ckSamtDebt = 0;

				// Must run before the loop, because ImportLine depends on the format flag and the
				// mapping arrays it selects.
				DetermineSourceFormat( srcLines );

				// Appended to every split line in this order, matching the trailing bnr, mnr, wkz,
				// company_id names. The currency is therefore always "EUR". ImportLine adds the
				// line number after these.
				string[] importParms = {
							_bnr.ToString(),
							_mnr.ToString(),
							"EUR",
							_companyId
							
				};

				progmark( out progmarker, "Werte laden" );
				// Lade Daten in DataSet/DataTable
				int srcLineNo = 0;
				int destRows = 0;
				// srcLineNo counts every physical line, including skipped header lines, so error
				// messages refer to file line numbers. destRows counts only staged rows.
				foreach( string aSrcLine in srcLines ) {

					// zeilennummer zaehlen
					srcLineNo++;
					try {
						// parametrisiert
						destRows += ImportLine( aSrcLine, importParms, srcLineNo );
					} catch( HumanException ) {
						// avoid being catched later
						throw;
					} catch( Exception x ) {
						// not human message
						throw new Exception( String.Format( "Fehler beim CSV-Laden bei Zeile {1} in Datei {0}", importFileName, srcLineNo ), x );
					}
				}

				// debug 
				_log.Info( string.Format( "Eingelesen: {0:d} von {1:d} Zeilen.", destRows, srcLines.Length ) );

				// aktiviere DataTable in der Datenbank
				// - uebergib den Puffer - _TblImport - mit den geiegneten Adapter - _DaptImport
				progmark( out progmarker, "Werte ablegen" );
				// Sends all staged rows to u_sdl_fibu_import in one call, using the commands
				// generated by the SqlCommandBuilder. The CalcCheckSums queries can only see rows
				// that have been saved.
				_DaptImport.Update( _TblImport );

				// debug 
				_log.Info( "Gespeichert" );
				// Overwritten with the number of staged rows, so the header lines of the 88 layout
				// are not counted.
				_fibuEnv.CountLinesSrcGelesen = destRows;

				progmark( out progmarker, "Umrechnen" );
				// input daten aufbereiten
				this.ConvertInternal();

				// pruefsummen
				this.CalcCheckSums();

				// Contrasts source totals (Soll/Haben from the staged amounts) with target totals
				// (debit/credit from the export table) for a manual comparison. The same text goes
				// to the log and the trace.
				string summar = string.Format( "Herkunft: {0:G} Buchungen, Summe Soll={1:f}, Summe  Haben={2:f} \r\nZiel: {3:G} Buchungen, Summe Debit={4:f}, Summe Credit={5:f}\r\n",
					_fibuEnv.CountLinesSrcGelesen, _fibuEnv.ckSumsSoll, _fibuEnv.ckSumsHabn,
					_fibuEnv.CountRecordsCreated, _fibuEnv.ckSamtDebt, _fibuEnv.ckSamtCred );

				// debug 
				_log.Info( summar );
				_trk.addTrack( Facility.PBU_TORDEREL, Severity.Information, summar );

				_trk.addAudit( "Buchungsbeleg importiert" );
				_log.Info( string.Format( "ImportFibu.Execute({0},{1},{2}) erfolgreich beendet.", importFileName, _bnr, _mnr ) );
				// Any exception, human or technical, ends up in the catch below and is returned as
				// a failed Result instead of being thrown. The finally block detaches the trace in
				// both cases.
				return Result.OK;
			}
			catch( Exception x ) {

				// debug 
				_log.Error( this, "Execute", x );
				string msg = "Fehlschlag bei Buchungsbeleg-Import (" + progmarker + "):\r\n" + x.Message;
				_trk.addTrack( Facility.PBU_TORDEREL, Severity.Error, msg );
				return new Result( msg, x );
			}
			finally {
				// detach from global trace
				_trk.setEmpty();
			}
		}

		private void DetermineSourceFormat( string[] srcLines ) {

			// The first line's field count selects the layout, and for 88 the second line's count
			// selects the column map.
			var fieldsInFirstLine = srcLines.Length > 0 ? _csp.SplitLine( srcLines[0] ).Count : 0;
			var fieldsInSecondLine = srcLines.Length > 1 ? _csp.SplitLine( srcLines[1] ).Count : 0;

			// A 31-field first line is taken as the 88 layout. Its data rows are mapped with the
			// 88 arrays when the second line has 115 or 116 fields, and with the Format7 arrays
			// when it has 119.
			if( fieldsInFirstLine == 31 ) {

				_isFormat88 = true;

				if( fieldsInSecondLine == 115 || fieldsInSecondLine == 116 ) {
					_importColNames = _importColNames88;
					_importColConstraints = _importColConstraints88;
				}

				if( fieldsInSecondLine == 119 ) {
					_importColNames = _importColNames88Format7;
					_importColConstraints = _importColConstraints88Format7;
				}

				return;
			}

			if( fieldsInFirstLine == 12 ) {
				_isFormat88 = false;
				_importColNames = _importColNames86;
				_importColConstraints = _importColConstraints86;

				return;
			}

			var message = "Das Dateiformat wurde nicht erkannt. Die Anzahl der Spalten (" + fieldsInFirstLine + ") ist ungültig.";
			_trk.addTrack( Facility.PBU_TORDEREL, Severity.Error, message );
			throw new HumanException( message );
		}

		/// <summary>
		/// Used by ReloadConvert, where no file is read. The first column of the first stored row
		/// decides: DBNull selects the 86 arrays, and any value selects the plain 88 arrays.
		/// </summary>
		private void DetermineSourceFormat( DataTable importTable ) {

			if( importTable == null || importTable.Rows.Count == 0 ) {
				var message = "Es wurden noch keine Daten importiert.";
				_trk.addTrack( Facility.PBU_TORDEREL, Severity.Error, message );
				throw new HumanException( message );
			}

			object value = importTable.Rows[0][0];
			if( DBNull.Value.Equals( value ) ) {

				// Format 86
				_isFormat88 = false;
				_importColNames = _importColNames86;
				_importColConstraints = _importColConstraints86;

				return;
			}

			// Format 88
			_isFormat88 = true;
			_importColNames = _importColNames88;
			_importColConstraints = _importColConstraints88;
		}


		public int ImportLine( string line, string[] importParams, int lineNumber ) {

			if( _isFormat88 && lineNumber < 3 ) {
				return 0;
			}

			// Splitte Zeile - Umlaute werden zu ?-Zeichen gewandelt
			List<string> colVals = _csp.SplitLine( line );
			List<object> colValsNC = new List<object>();

			// minimum
			string msg;
			// A line with fewer than two fields cannot be data, so the whole import stops with a
			// HumanException.
			if( colVals.Count < 2 ) {

				msg = string.Format( "Falsche Anzahl Spalten in Herkunftsdatei. Erwartet: {0}, Vorhanden: {1} in Zeile {2}.", _importColNames.Length - importParams.Length, colVals.Count, lineNumber );

				msg = "Die Eingabedatei hat nicht das erwartete Datenformat. ";

				_trk.addTrack( Facility.PBU_TORDEREL, Severity.Error, msg );
				throw new HumanException( msg );
			}

			// (12-4)Z/(31-0) zu wenig werden erkannt
			if( colVals.Count < (_importColNames.Length - importParams.Length - 1) ) {

				// The expected field count is the names length minus the import parameters minus
				// one for the line number. For 86 that is 17 - 4 - 1 = 12. Short lines are padded
				// with empty strings to that count, and a warning is logged.
				int cnt = 0;
				while( colVals.Count < (_importColNames.Length - importParams.Length - 1) ) {
					colVals.Add( "" );
					cnt++;
				}
				msg = string.Format( "Zu wenig Spalten in Herkunftsdatei. Werden als Leerwerte ergänzt. Erwartet: {0}, Vorhanden: {1} in Zeile {2}.", _importColNames.Length - importParams.Length - 1, colVals.Count - cnt, lineNumber );
				_trk.addTrack( Facility.PBU_TORDEREL, Severity.Warning, msg );
			}

			// add parms
			colVals.AddRange( importParams );
			// add lineNumber
			colVals.Add( String.Format( "{0:d}", lineNumber ) );

			// StoreRowToDs takes a List<object>, so the strings are copied one by one.
			foreach( object cv in colVals ) {
				colValsNC.Add( cv );
			}

			// After padding, only a line that is too long can fail this check. It stops the
			// import, because the positions would no longer match the column names.
			if( colVals.Count != _importColNames.Length ) {
				msg = string.Format( "Falsche Anzahl Spalten in Herkunftsdatei. Erwartet: {0}, Vorhanden: {1} in Zeile {2}.", _importColNames.Length - importParams.Length - 1, colVals.Count - importParams.Length - 1, lineNumber );

				_trk.addTrack( Facility.PBU_TORDEREL, Severity.Error, msg );
				throw new HumanException( msg );
			}

			// Store
			StoreRowToDs( _TblImport, _importColNames, colValsNC );
			return 1;
		}

		/// <summary>
		/// validate constraints entry againt maintable's impTblRow
		/// main table
		/// </summary>
		private string ValidateColumns( DataRow impTblRow ) {
			// Checks a staged row against the active constraint array. String.Concat turns DBNull
			// into an empty string, so missing values fail "M". After an "M" failure the numeric
			// test is skipped, so each field is reported once. It returns null when all checks
			// pass, or one message line per failing field.
			StringBuilder message = new StringBuilder();

			for( int i = 0; i < _importColConstraints.Length; i++ ) {
				string constraints = _importColConstraints[i];
				if( constraints == null || constraints.Length == 0 )
					continue;

				string colName = _importColNames[i];
				string colVal = String.Concat( impTblRow[colName] );


				if( constraints.Contains( "M" ) ) {
					if( colVal == null || colVal.Length == 0 ) {
						message.Append( string.Format( "Erforderliches Feld '{0}' nicht gefüllt.\r\n", colName ) );
						continue;
					}
				}

				decimal dummy;
				if( constraints.Contains( "N" ) && !decimal.TryParse( colVal, out dummy ) ) {
					message.Append( string.Format( "Feld '{0}' muss numerisch sein.\r\n", colName ) );
				}
			}

			return message.Length > 0 ? message.ToString() : null;
		}

		/// <summary>
		/// More Safety - validate against list not yet bound to maintable
		/// </summary>
		private string ValidateColumns( string[] colConstraints, List<object> colVals ) {
			// Same rules, applied to an unstaged value list by position. "M" is tested with
			// StartsWith here, and each value is cast to string.
			StringBuilder message = new StringBuilder();

			for( int i = 0; i < colConstraints.Length; i++ ) {
				string constraints = colConstraints[i];
				string colName = _importColNames[i];
				string colVal = (string)colVals[i];
				if( constraints == null || constraints.Length == 0 )
					continue;

				if( constraints.StartsWith( "M" ) )
					if( colVal == null || colVal.Length == 0 ) {
						message.Append( string.Format( "Erforderliches Feld '{0}' nicht gefüllt.\r\n", colName ) );
						continue;
					}

				decimal dummy;
				if( constraints.Contains( "N" ) && !decimal.TryParse( colVal, out dummy ) ) {
					message.Append( string.Format( "Feld '{0}' muss numerisch sein.\r\n", colName ) );
				}
			}

			return message.Length > 0 ? message.ToString() : null;
		}

		/// <summary>
		/// "where 1=2" returns no rows but loads the table schema, so NewRow produces rows with all
		/// u_sdl_fibu_import columns ready to be filled.
		/// </summary>
		private void SetupImportDataSet() {
			string sql = "select * from u_sdl_fibu_import where 1=2";
			SetupImportDataSet( sql );
		}

		/// <summary>
		/// Loads every staged row in AUTO_LFD_NR order, which keeps the order in which the rows
		/// were inserted. The source line count is then taken from the row count, as Execute does
		/// after saving.
		/// </summary>
		private void SetupImportDataSet( int beraterNr, int mandantNr ) {
			string sql = "select * from u_sdl_fibu_import  order by AUTO_LFD_NR";
			SetupImportDataSet( sql );
			_fibuEnv.CountLinesSrcGelesen = _TblImport.Rows.Count;
		}

		private void SetupImportDataSet( string sql ) {

			_SetImportFibu = new DataSet( "import" );
			_TblImport = new DataTable();
			_SetImportFibu.Tables.Add( _TblImport );

			// Erzeuge einen Data Adapter und füge den DataSet-Container als Zielcontainer hinzu.
			_DaptImport = new SqlDataAdapter( sql, _dbVert.Connection );
			// The builder attaches itself to the adapter and generates the INSERT, UPDATE and
			// DELETE commands that Update needs. It does not have to be stored.
			new SqlCommandBuilder( _DaptImport );
			_DaptImport.Fill( _TblImport );
		}

		private void SetupExportDataSet() {
			string sql = "select * from u_sdl_fibu_export  where 1=2";
			SetupExportDataSetSql( sql );
		}

		private void SetupExportDataSet( string company_id ) {
			string sql = "select * from u_sdl_fibu_export ";
			SetupExportDataSetSql( sql );
		}

		/// <summary>
		/// Same setup for u_sdl_fibu_export. The table and the adapter are replaced, so rows held
		/// from an earlier call are no longer saved.
		/// </summary>
		private void SetupExportDataSetSql( string sql ) {

			_SetExportFibu = new DataSet( "export" );
			_TblExport = new DataTable();
			_SetExportFibu.Tables.Add( _TblExport );

			// Erzeuge einen Data Adapter und füge den DataSet-Container als Zielcontainer hinzu.
			_DaptExport = new SqlDataAdapter( sql, _dbVert.Connection );
			new SqlCommandBuilder( _DaptExport );
			_DaptExport.Fill( _TblExport );
		}

		/// <summary>
		/// Deletes every staged row in u_sdl_fibu_import, for all Berater and Mandant numbers, not
		/// only the current one.
		/// </summary>
		private void ClearImportDbTable() {
			string sql = "delete from u_sdl_fibu_import";
			_dbVert.ExecuteStmt( sql );
		}

		private void ClearExportDbTable() {
			string sql = "delete from u_sdl_fibu_export";
			_dbVert.ExecuteStmt( sql );
		}

		/// <summary>
		/// Builds both empty buffers first, then empties the database tables. forReuse only spares
		/// the import table, and the export table is always cleared.
		/// </summary>
		private void Prepare( bool forReuse ) {
			// Data Containers anlegen...
			SetupImportDataSet();
			SetupExportDataSet();

			// Alte Inhalte löschen: falls vorhanden
			if( !forReuse ) {
				ClearImportDbTable();
			}
			ClearExportDbTable();
		}

		/// <summary>
		/// Decodes the file as Windows-1252 and returns it as an array of lines. Any failure, such
		/// as a missing file, is reported as a HumanException.
		/// </summary>
		public string[] ReadTextFile( string srcFileName ) {
			try {
				List<string> rowsOfData = new List<string>();

				StreamReader srcFile = new StreamReader( File.OpenRead( srcFileName ),
					System.Text.Encoding.GetEncoding( "Windows-1252" ) );

				string line;
				while( (line = srcFile.ReadLine()) != null ) {
					rowsOfData.Add( line );
				}
				srcFile.Close();

				// Zurückgeben
				return rowsOfData.ToArray();
			}
			catch( Exception x ) {
				String message = String.Format( "Fehler beim Einlesen der Datei {0}", srcFileName );
				_trk.addTrack( Facility.PBU_TORDEREL, Severity.Error, message + x.Message );
				throw new HumanException( message, x );
			}
		}

		/// <summary>
		/// colNames and colValues are parallel, and positions with an empty or null name are
		/// skipped. The row is only added to the in-memory table, and the caller saves it later
		/// through the adapter. Any failure is traced and then rethrown unchanged.
		/// </summary>
		public void StoreRowToDs( DataTable dstTable, string[] colNames, List<object> colValues ) {
			try {
				DataRow dstRow = dstTable.NewRow();
				// Spalten abfüllen
				for( int colNo = 0; colNo < colNames.Length; colNo++ ) {
					// Es kann Leerspalten im Mapping geben...
					// Datenzeile an Zieltabelle anfügen...
					if( colNames[colNo] != null && colNames[colNo].Length > 0 ) {
						_log.Debug( string.Format( "{0:d}:{1}={2}", colNo, colNames[colNo], colValues[colNo].ToString() ) );
						dstRow[colNames[colNo]] = colValues[colNo];
					}
				}
				// - und anfügen an die Zieltabelle
				dstTable.Rows.Add( dstRow );
			}
			catch( Exception x ) {
				String msg = String.Format( "Fehler beim Anfügen einer Zeile an Tabelle {0}", dstTable );
				_trk.addTrack( Facility.Fibudtv_Import, Severity.Error, msg + x.Message );
				_log.Error( this, "StoreRowToDs", x, msg );
				throw;
			}
		}

		/// <summary>
		/// reexecute on existing data, do not parse for lines
		/// </summary>
		public Result ReloadConvert() {
			///  Ablaufstruktur UMRECHNUNG
			// 0. Ausgabepuffer defaulten
			try {

				// Berater
				_bnr = _fibuEnv.Parameter.Berater;
				// Mandant
				_mnr = _fibuEnv.Parameter.Mandant;

				// parameterisiert
				SetupImportDataSet( _bnr, _mnr );
				// Import rows stay as a previous Execute stored them. Only the export buffer is
				// rebuilt and its table emptied, so conversion can run again without reading a
				// file.
				SetupExportDataSet();
				ClearExportDbTable();

				// Restores the format flag and the arrays from the stored data, because no file
				// line counts are available here.
				DetermineSourceFormat( _TblImport );

				// Konvertiere die Quelldaten in die Zieldaten - gemäß definiertem Mapping.
				this.ConvertInternal();

				// pruefsummen
				this.CalcCheckSums();

				string summar = string.Format( "Herkunft: {0:G} Buchungen, Summe Soll={1:f}, Summe  Haben={2:f} \r\nZiel: {3:G} Buchungen, Summe Debit={4:f}, Summe Credit={5:f}\r\n",
					_fibuEnv.CountLinesSrcGelesen, _fibuEnv.ckSumsSoll, _fibuEnv.ckSumsHabn,
					_fibuEnv.CountRecordsCreated, _fibuEnv.ckSamtDebt, _fibuEnv.ckSamtCred );

				// debug 
				_log.Info( summar );
				_trk.addTrack( Facility.PBU_TORDEREL, Severity.Information, summar );
				_trk.addAudit( "Buchungsbeleg importiert" );

				return Result.OK;
			}
			catch( Exception x ) {

				// debug 
				_log.Error( this, "ReloadConvert", x );
				string msg = "Fehlschlag bei Buchungsbeleg-Import (Umrechnen):\r\n" + x.Message;
				_trk.addTrack( Facility.PBU_TORDEREL, Severity.Error, msg );
				return new Result( msg, x );
			}
		}

		/// <summary>
		/// Tracks which konto values have been seen during one conversion run. HasChanged returns
		/// true the first time a value appears and false afterwards. ChangeCount reports 2 after a
		/// first occurrence and 1 otherwise. For example, konto sequence A, A, B gives 2, 1, 2.
		/// </summary>
		private class Trigger {

			Dictionary<string, string> _dic = new Dictionary<string, string>();
			bool _changed = false;

			public bool HasChanged( string value ) {
				string seen;
				if( !(_dic.TryGetValue( value, out seen ) && seen == "1") )
					_changed = true;
				else {
					_changed = false;
				}
				_dic[value] = "1";
				return _changed;
			}

			public int ChangeCount {
				get {
					if( _changed )
						return 2;

					return 1;
				}
			}

		}

		/// <summary>
		/// Ablaufstruktur UMRECHNUNG
		/// </summary>
		public void ConvertInternal() {
			// Both counters restart. CountRecordsConverted counts source rows, and
			// CountRecordsCreated counts export rows, which can be twice as many.
			this._fibuEnv.CountRecordsConverted = 0;
			this._fibuEnv.CountRecordsCreated = 0;
			// One instance is shared by all rows of the run, so balance_type depends on whether
			// the row's konto appeared in an earlier row.
			Trigger trigger = new Trigger();
			try {
				// Iteriere Quelldatensatz für Datensatz
				string srcValidateErrors = "";
				int impLineNo = 0;
				foreach( DataRow srcRow in _TblImport.Rows ) {
					impLineNo++;
					// Each row is validated, converted and then flushed with _DaptExport.Update. A
					// failure stops the whole run, and export rows written for earlier rows stay
					// in the table.
					try {
						// Validieren
						if( (srcValidateErrors = ValidateColumns( srcRow )) != null ) {
							_trk.addTrack( Facility.PBU_TORDEREL, Severity.Error, srcValidateErrors );
							throw new HumanException( srcValidateErrors );
						}

						// Konvertieren
						this.ConvertLine( srcRow, impLineNo, trigger );
						// Anfügen
						_DaptExport.Update( _TblExport );
						// Zählen
						_fibuEnv.CountRecordsConverted++;
					}
					catch( HumanException ) {
						// avoid being catched later
						throw;
					}
					catch( Exception x ) {
						// not human message
						throw new Exception( string.Format( "Fehler beim Umwandeln in Zeile {0}", impLineNo ), x );
					}
				}
			}
			catch( HumanException ) {
				// avoid being catched later
				throw;
			}
			catch( Exception x ) {
				// not human message
				throw new Exception( string.Format( "Fehler beim Speichern der umgewandelten Zeilen" ), x );
			}
		}

		/// <summary>
		/// Totals for the 86 layout, taken from the stored combined field. The query drops the last
		/// character (the S/H indicator), sums the rest as integer cents, and divides by 100. For
		/// example, "12345 S" adds 123.45 to the S total. The raw file indicator is used, not the
		/// switched one.
		/// </summary>
		private decimal calcSollHaben( int bnr, int mnr, string sollHabenKz ) {
			string sql = "select sum(convert(decimal,left(umsatz_shkz,len(umsatz_shkz)-1))) as gesums from torderel.u_sdl_fibu_import" +
			" where bnr=" + bnr + " and mnr=" + mnr + " and right(umsatz_shkz,1)='" + sollHabenKz + "'";

			object sum = _dbVert.GetStmtScalar( sql );

			return nz( sum ) / 100;
		}

		/// <summary>
		/// Totals for the 88 layout. The decimal comma becomes a dot and the value is cast to
		/// decimal(11,2), so no division is needed. For example, "123,45" adds 123.45.
		/// </summary>
		private decimal calcSollHaben88( int bnr, int mnr, string sollHabenKz ) {
			string sql = "select sum(cast (replace(umsatz,',','.') as decimal(11,2))) as gesums from torderel.u_sdl_fibu_import" +
			" where bnr=" + bnr + " and mnr=" + mnr + " and s_h='" + sollHabenKz + "'";

			object sum = _dbVert.GetStmtScalar( sql );

			return nz( sum );
		}

		/// <summary>
		/// Sums the export amounts per credit_debit code. These codes are already switched when
		/// _switchSign is set, and counter-postings are included.
		/// </summary>
		private decimal calcCreditDebit( int bnr, int mnr, string creditDebitCode ) {
			string sql = "select sum(amount) as gesums from u_sdl_fibu_export" +
			" where bnr=" + bnr + " and mnr=" + mnr + " and credit_debit='" + creditDebitCode + "'";

			object credSum = _dbVert.GetStmtScalar( sql );

			return nz( credSum );
		}

		/// <summary>
		/// stellt pruefsummen fest und liest sie beim trace -> auditlesen wieder aus
		/// sie landen in der trace - _trk
		/// </summary>
		public void CalcCheckSums() {

			// The source total query must match the layout, because the two layouts store amount
			// and indicator in different columns.
			if( _isFormat88 ) {
				_fibuEnv.ckSumsSoll = calcSollHaben88( _bnr, _mnr, "S" );
				_fibuEnv.ckSumsHabn = calcSollHaben88( _bnr, _mnr, "H" );
			}
			else {
				_fibuEnv.ckSumsSoll = calcSollHaben( _bnr, _mnr, "S" );
				_fibuEnv.ckSumsHabn = calcSollHaben( _bnr, _mnr, "H" );
			}

			_fibuEnv.ckSamtDebt = calcCreditDebit( _bnr, _mnr, "S" );
			_fibuEnv.ckSamtCred = calcCreditDebit( _bnr, _mnr, "H" );
		}

		/// <summary>
		/// Turns the scalar result into a decimal. DBNull, which SUM returns when no rows match,
		/// and any other non-decimal value become 0.
		/// </summary>
		private decimal nz( Object scalar ) {
			decimal value = 0;
			try {
				value = (decimal)scalar;
			}
			catch {
				value = 0;
			}

			return value;
		}

		/// <summary>
		/// eine Zeile umwandeln 
		/// </summary>
		private void ConvertLine( DataRow srcRow, int lineNumber, Trigger trigger ) {
			// Zieldatensatz
			try {
				DataRow dstRow = _TblExport.NewRow();

				// ValidateColumns has already rejected an empty konto, so this cast gets a string.
				// The trigger is fed with it before ChangeCount is read.
				string konto = (string)srcRow["konto"];

				trigger.HasChanged( konto );
				// debit/credit aufteilung
				int changeCount = trigger.ChangeCount;

				// auftrennen Ums-Soll-Haben
				string[] umsSollHaben;
				// Both converters return the amount with a dot separator and the possibly switched
				// indicator, so that decimal.Parse with the invariant culture below gives the same
				// result for both layouts.
				if( _isFormat88 ) {
					umsSollHaben = cvtUmsSollHabenKz88( (string)srcRow["umsatz"], (string)srcRow["s_h"] );
				}
				else {
					umsSollHaben = cvtUmsSollHabenKz( (string)srcRow["umsatz_shkz"] );
				}
				// abc.posting_date fibu.yyyymm  Jahr Monat der Buchung
				DateTime postingDate = cvtLastDayOfMonth( (string)srcRow["yyyymm"] );

				// SQL Insert Feldernamen sind hier (bisher..)identisch mit den DataTabellenfeldnamen
				dstRow["company_id"] = srcRow["company_id"];
				// The first posting books the gegenkonto with the indicator from the file, after
				// any switch.
				dstRow["credit_debit"] = umsSollHaben[1];
				dstRow["posting_date"] = postingDate;
				dstRow["account"] = cvtAccount( srcRow["gegenkonto"] );
				dstRow["amount"] = decimal.Parse( umsSollHaben[0], CultureInfo.InvariantCulture );
				dstRow["currency"] = srcRow["wkz"];
				// kost1 is the only cost field exported. kost2 is staged but never read here.
				dstRow["cost_centre"] = cvtKostSpaces( srcRow["kost1"] );
				dstRow["short_text"] = srcRow["hinweis"];

				// 2 marks the first row of a konto in this run, and 1 marks every later row. The
				// counter-posting below gets the same value.
				dstRow["balance_type"] = changeCount;
				dstRow["bnr"] = srcRow["bnr"];
				dstRow["mnr"] = srcRow["mnr"];

				// The row is only buffered here. ConvertInternal saves it after this method
				// returns.
				_TblExport.Rows.Add( dstRow );
				_fibuEnv.CountRecordsCreated++;
				// 2 saldo konten erzeugen falls ein zwei saldo symbole existieren

				// Falls ein gültiges Split Konto konfiguriert ist,
				// prüfen ob der aktuelle Buchungssatz der Gegenkonto des Vorlaufkontos ist
				// und dann den Gegenbuchungssatz nicht erzeugen
				bool splitBewegungKonto = !string.IsNullOrEmpty( _fibuEnv.Parameter.SplitAccount ) && konto.Equals( _fibuEnv.Parameter.SplitAccount );

				// The Split Booking
				if( _fibuEnv.Parameter.SplitAllEntries ||
					(changeCount == 2 && _voraussBeitragSchuld && string.IsNullOrEmpty( _fibuEnv.Parameter.SplitAccount )) ||
					(_voraussBeitragSchuld && splitBewegungKonto ) ) {
						
					// A counter-posting is added when SplitAllEntries is set. It is also added
					// when _voraussBeitragSchuld is set and either no split account is configured
					// and this is the first row of the konto, or konto equals the configured split
					// account. With a split account configured, first-seen accounts other than
					// that account get no counter-posting.
					dstRow = _TblExport.NewRow();
					dstRow["company_id"] = srcRow["company_id"];
					// Opposite indicator, same amount, booked on konto instead of gegenkonto. Each
					// counter-posted source line therefore yields a balanced pair.
					dstRow["credit_debit"] = "S".Equals( umsSollHaben[1] ) ? "H" : "S";
					dstRow["posting_date"] = postingDate;
					dstRow["account"] = cvtAccount( srcRow["konto"] );
					dstRow["amount"] = decimal.Parse( umsSollHaben[0], CultureInfo.InvariantCulture );
					dstRow["currency"] = srcRow["wkz"];
					dstRow["cost_centre"] = cvtKostSpaces( srcRow["kost1"] );
					dstRow["short_text"] = srcRow["hinweis"];

					dstRow["balance_type"] = changeCount;
					dstRow["bnr"] = srcRow["bnr"];
					dstRow["mnr"] = srcRow["mnr"];

					_TblExport.Rows.Add( dstRow );
					_fibuEnv.CountRecordsCreated++;
				}
			}
			catch( HumanException ) {
				// avoid being catched later
				throw;
			}
			catch( Exception x ) {
				// not human message
				throw new Exception( string.Format( "Fehler beim Umwandeln der Felder in Zeile {0}", lineNumber ), x );
			}
		}
		#endregion methods
		#region convert methodlets

		/// <summary>
		/// Values that are not strings, such as DBNull, are returned unchanged. When both prefix
		/// and suffix are empty, the value is also returned without a length check.
		/// </summary>
		private object cvtAccount( Object value ) {
			if( value == null )
				return value;

			if( string.IsNullOrEmpty( _accountPrefix ) && string.IsNullOrEmpty( _accountSuffix ) )
				return value;

			if( !value.GetType().FullName.Equals( "System.String" ) )
				return value;

			string acc = value as string;

			acc = this._accountPrefix + acc + this._accountSuffix;
			// For example, prefix "00" with account "12345678901234" gives 16 characters and
			// passes, while one more digit makes the whole conversion stop with a HumanException.
			if( acc.Length > 16 ) {
				throw new HumanException( "Der Wert '" + acc + "' für das Feld Konto \r\nüberschreitet die maximale Länge von 16 Zeichen." );
			}

			return acc;
		}

		/// <summary>
		/// Non-string values, such as DBNull, pass through untouched and are therefore not trimmed.
		/// </summary>
		private object cvtKostSpaces( Object value ) {
			if( value == null )
				return value;

			if( !value.GetType().FullName.Equals( "System.String" ) )
				return value;

			string kost = value as string;

			kost = kost.Trim();

			if( _costSpaceReplace == null || _costSpaceReplace.Length == 0 ) {
				return kost;
			}

			// Only blanks inside the value remain after Trim. For example, " 10 20 " with
			// replacement "_" gives "10_20".
			kost = kost.Replace( " ", _costSpaceReplace );
			return kost;
		}

		/// <summary>
		/// Expects at least six characters in yyyymm form: the first four are the year and the next
		/// two the month. The result is the last day of that month, for example the 30th for month
		/// 04 and the 29th for month 02 in a leap year. A non-numeric value or a month outside 1-12
		/// throws.
		/// </summary>
		private DateTime cvtLastDayOfMonth( string field ) {
			int iYear = Int32.Parse( field.Substring( 0, 4 ), CultureInfo.InvariantCulture );
			int iMonth = Int32.Parse( field.Substring( 4, 2 ), CultureInfo.InvariantCulture );
			int iDaysOfMonth = DateTime.DaysInMonth( iYear, iMonth );
			return new DateTime( iYear, iMonth, iDaysOfMonth );
		}

		private string[] cvtUmsSollHabenKz( string combinedUmsShkz ) {
			// The combined field holds amount cents and the indicator, separated by exactly one
			// blank. Any other number of parts makes the method return null.
			string[] parts = combinedUmsShkz.Split( new Char[] { ' ' } );
			if( parts.Length == 2 ) {
				// Anything other than "S" becomes "S" when switching, so "S" becomes "H" and "H"
				// becomes "S".
				if( _switchSign ) {
					string s_hKz = parts[1];
					s_hKz = ("S".Equals( s_hKz )) ? "H" : "S";
					parts[1] = s_hKz;
				}
				// Pads to at least two digits, so that two decimal places can be split off.
				while( parts[0].Length < 2 )
					parts[0] = "0" + parts[0];

				// Inserts a decimal point before the last two digits. For example, "12345" gives
				// "123.45", and "5" is padded to "05", which gives ".05" and then "0.05" below.
				parts[0] = parts[0].Substring( 0, parts[0].Length - 2 ) + "." + parts[0].Substring( parts[0].Length - 2 );
				if( parts[0].StartsWith( "." ) )
					parts[0] = "0" + parts[0];

				return parts;
			}

			return null;
		}

		/// <summary>
		/// For the 88 layout, amount and indicator come in separate fields. Only the decimal comma
		/// is replaced, so "123,45" becomes "123.45" for the invariant parse in ConvertLine.
		/// </summary>
		private string[] cvtUmsSollHabenKz88( string umsatz, string sollHabenKz ) {
			string[] parts = new string[2];

			parts[0] = umsatz.Replace( ',', '.' );
			if( _switchSign ) {
				// Same inversion as in the 86 converter: "S" becomes "H", and every other value
				// becomes "S".
				parts[1] = sollHabenKz == "S" ? "H" : "S";
			}
			else {
				parts[1] = sollHabenKz;
			}

			return parts;
		}

		#endregion convert methodlets

	}
}
