/*
 * Writes protocol entries to the u_sdl_protokoll table and counts the warnings and errors among
 * them. The constructor loads an empty table with that table's columns and a data adapter whose
 * insert command comes from a SqlCommandBuilder; each addTrack builds a row from the current
 * context properties, adds it and calls Update at once, so every entry is inserted immediately.
 * Callers set the context with setTrack before tracking and clear it, together with the counters,
 * through setEmpty. Failures are written to the ILog and never thrown to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Torderel.Privomex.Custom.CuteBase;

namespace Torderel.Privomex.Custom.SapConv.All
{
    /// <summary>
    /// Übersetzungstraccer (im Auftrag einer Datenauswertung)
    /// </summary>
    public class Tracker : ITracker
    {
   
        DbHelper      _dbh		   = null;
        DataTable     _dtTrack   = null;
        ILog					_log		  = null;

        int						_countWarnings = 0;
        int						_countErrors   = 0;
        SqlDataAdapter	_sda;


        /// <summary>
        /// Used by the overloads that take no facility or severity: addTrack(msg) records DEBUG for
        /// APPLICATION.
        /// </summary>
        Severity  _defaultMeldeGrad = Severity.DEBUG;
        Torderel.Privomex.Custom.CuteBase.Facility _defaultMeldeZiel = Torderel.Privomex.Custom.CuteBase.Facility.APPLICATION;

		public int SessionId { get; set; }
        public string Bereich { get; set; }

		public int BeraterNr { get; set; }
		public int MandantNr { get; set; } 
        public int PersonalNr { get; set; }
        public string GueltigAbYmd { get; set; }
        public string FehlerWert { get; set; }
        public string HerkunftSatzId { get; set; }
        public string  HerkunftTabelle { get; set; }
        public string  HerkunftSpalte { get; set; }
        public string  HerkunftXmlElement { get; set; }
        public string  HerkunftXmlPfad { get; set; }

        public int CountWarnings
        {
            get { return _countWarnings; }
        }
        public int CountErrors
        {
            get { return _countErrors; }
		}


        public Tracker(DbHelper dbh, ILog log)
        {
            try
            {
                _dbh = dbh;
								_log = log;

                
                // WHERE 1=0 returns no rows, so Fill only builds the columns.
                string cSqlSelect =
                    " SELECT session_id, bereich , bnr, mnr, pnr , gueltig_dat, hinweise, zeit , " +
                    "       err_record_id, err_source_table, err_source_column , err_xml_node, err_xml_path, ziel, grad, value, username " +
                    " FROM u_sdl_protokoll " +
                    " WHERE 1=0";

                _dtTrack = new DataTable("u_sdl_protokoll");

                _sda = _dbh.GetDataAdapter(cSqlSelect);
                // The builder attaches to the adapter and supplies the INSERT command that Update
                // uses.
                new SqlCommandBuilder(_sda);
                _sda.Fill(_dtTrack);
            }
            catch (Exception ex)
            {
              // On failure _sda stays null, so every later addTrack fails inside its try block and
              // only logs.
              _log.Error("Tracker", "ctor", ex);
            }
		}

		public void setEmpty()
		{
            // The origin and value properties are cleared here, but the addTrack overloads take
            // such values as arguments rather than reading these properties.
            HerkunftXmlPfad = null;
            HerkunftXmlElement = null;
            HerkunftTabelle = null;
            HerkunftSpalte = null;
            HerkunftSatzId = null;
            FehlerWert = null;

            BeraterNr = 0;
			MandantNr = 0; 
			PersonalNr= 0;
			GueltigAbYmd = null;
			Bereich = null;
            SessionId = 0;

			// setTrack leaves the counters alone, so counts build up across setTrack calls until
			// setEmpty runs.
			_countWarnings = 0;
			_countErrors   = 0;
		}

		public void setTrack(int sessionId, string bereich, 
			int beraterNr, int mandantNr, int persNr, string gueltigAbYmd)
		{
            SessionId = sessionId;
			Bereich = bereich;
            
            BeraterNr = beraterNr;
			MandantNr = mandantNr; 
			PersonalNr= persNr;
			GueltigAbYmd = gueltigAbYmd;
		}
		
        /// <summary>
        /// audit
        /// </summary>
        /// <param name="msg"></param>
        public void addAudit(string msg)
        {
            // Records facility AUDIT with severity -1, which is neither ERROR nor WARNING, so
            // audits never change the counters.
            addTrack(Facility.AUDIT, Severity.AUDIT, msg);
        }

        public void addTrack(string msg)
        {
            addTrack(_defaultMeldeZiel, _defaultMeldeGrad, msg);
        }

        /// <summary>
        /// error ohne nähere Bestimmung
        /// </summary>
        /// <param name="grad"></param>
        /// <param name="msg"></param>
        public void addTrack(Severity grad, string msg)
        {
            addTrack(_defaultMeldeZiel, grad, msg);
        }

        /// <summary>
        /// Bereich and msg are cut to 64 and 2048 characters by StringUtil.LimitTo before they are
        /// stored.
        /// </summary>
        public void addTrack(Facility ziel, Severity grad, string msg)
        {
            try
            {
				DataRow dr = _dtTrack.NewRow();

                dr["session_id"] = SessionId;
				dr["bereich"] = StringUtil.LimitTo(Bereich, 64);
				dr["bnr"] = BeraterNr; 
				dr["mnr"] = MandantNr; 
				dr["pnr"] = PersonalNr;  
				dr["hinweise"]=StringUtil.LimitTo(msg, 2048);
				dr["ziel"]=(int)ziel;
				dr["grad"]=(int)grad;
				dr["zeit"]=DateTime.Now;
                dr["username"]=Common.Nuko.UserName;

                _dtTrack.Rows.Add(dr);
                // Update inserts rows in Added state and then accepts them, so earlier rows are
                // not inserted again; a row whose insert failed is taken out again below, so it
                // cannot stop later entries. The table keeps every stored row for the tracker's
                // lifetime.
                _sda.Update(_dtTrack);

                // Counters rise only after a successful insert; a failed insert throws before this
                // point and is not counted.
                if (grad.Equals(Severity.ERROR))
                {
                    _countErrors++;
                }
                if (grad.Equals(Severity.WARNING))
                {
                    _countWarnings++;
                }

            }
            catch (Exception ex)
            {
              // Logs the exception together with the original message, so an entry the table
              // rejected still shows up in the log.
              _log.Error(this, "addTrack", ex);
              _log.Error("(originalMsg):" + msg);
              _dtTrack.RejectChanges();
            }

        }



        /// <summary>
        /// error mit Datenbank-Referenzen
        /// </summary>
        public void addTrack(Severity grad, string msg, 
            string errVal, int recId, string srcTbl, string srcCol)
        {
            addTrack(_defaultMeldeZiel, grad, msg, errVal, recId, srcTbl, srcCol);
        }

        /// <summary>
        /// Adds the error value (up to 128 characters), the record id and the source table and
        /// column (64 characters each) to the common fields.
        /// </summary>
        public void addTrack(Facility ziel, Severity grad, string msg,
            string errVal, int recId, string srcTbl, string srcCol)
        {
            try
            {
				DataRow dr = _dtTrack.NewRow();

                dr["session_id"] = SessionId;
				dr["bereich"] = StringUtil.LimitTo(Bereich, 64);
				dr["bnr"] = BeraterNr; 
				dr["mnr"] = MandantNr; 
				dr["pnr"] = PersonalNr;  
				dr["hinweise"]=StringUtil.LimitTo(msg, 2048);
				dr["value"]=StringUtil.LimitTo(errVal, 128);
				dr["ziel"]=(int)ziel;
				dr["grad"]=(int)grad;
				dr["zeit"]=DateTime.Now;
				
				dr["err_record_id"]=recId;
				dr["err_source_table"]=StringUtil.LimitTo(srcTbl, 64);
				dr["err_source_column"]=StringUtil.LimitTo(srcCol, 64);
                dr["username"]=Common.Nuko.UserName;

                _dtTrack.Rows.Add(dr);
                _sda.Update(_dtTrack);

                if (grad.Equals(Severity.ERROR))
                {
                    _countErrors++;
                }
                if (grad.Equals(Severity.WARNING))
                {
                    _countWarnings++;
                }

            }
            catch (Exception ex)
            {
              _log.Error(this, "addTrack", ex);
              _log.Error("(originalMsg):" + msg);
              _dtTrack.RejectChanges();
            }
        }

        /// <summary>
        /// error mit XML-Referenzen
        /// </summary>
        public void addTrack(Severity grad, string msg, 
            string errVal, string xmlNode, string xmlPath)
        {
            addTrack(_defaultMeldeZiel, grad, msg, errVal, xmlNode, xmlPath);
        }

        /// <summary>
        /// Like the database variant, but stores the XML node (64 characters) and path (2048
        /// characters) instead of record id, table and column.
        /// </summary>
        public void addTrack(Facility ziel, Severity grad, string msg,
            string errVal, string xmlNode, string xmlPath)
        {
            try
            {
				DataRow dr = _dtTrack.NewRow();

                dr["session_id"] = SessionId;
				dr["bereich"] = StringUtil.LimitTo(Bereich, 64);
				dr["bnr"] = BeraterNr; 
				dr["mnr"] = MandantNr; 
				dr["pnr"] = PersonalNr;  
				dr["hinweise"]=StringUtil.LimitTo(msg, 2048);
				dr["value"]=StringUtil.LimitTo(errVal, 128);
				dr["ziel"]=(int)ziel;
				dr["grad"]=(int)grad;
				dr["zeit"]=DateTime.Now;
				
				dr["err_xml_path"]=StringUtil.LimitTo(xmlPath, 2048);
				dr["err_xml_node"]=StringUtil.LimitTo(xmlNode, 64);
                dr["username"]=Common.Nuko.UserName;

                _dtTrack.Rows.Add(dr);
                _sda.Update(_dtTrack);

                if (grad.Equals(Severity.ERROR))
                {
                    _countErrors++;
                }
                if (grad.Equals(Severity.WARNING))
                {
                    _countWarnings++;
                }

            }
            catch (Exception ex)
            {
              _log.Error(this, "addTrack", ex);
              _log.Error("(originalMsg)" + msg);
              _dtTrack.RejectChanges();
            }
        }

    }
}
