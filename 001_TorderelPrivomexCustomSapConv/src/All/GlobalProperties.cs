/*
 * Gives typed access to the application settings kept in PropertyDictionary's shared static store,
 * plus the export template list read from u_sdl_xml. ReadSettingsDb must run first: it loads all
 * property rows, then the templates. Each getter reads its key through GetEnv or a typed variant,
 * which stores the given default when the key is missing, so reading a property makes its default
 * part of what WriteSettingsDb or WriteSettingsFile later saves. Because the store is static,
 * every GlobalProperties instance sees and changes the same values.
 */
using Torderel.Privomex.Custom.SapConv.Engine.Controller;

using System;
using System.Collections.Generic;
using System.Data;

namespace Torderel.Privomex.Custom.SapConv.All
{
	/// <summary>
	/// One export template row of u_sdl_xml; the DataRow constructor maps the columns of the same
	/// names.
	/// </summary>
	public class FibuTemplateInfo
	{
		public string id;
		public string fileName;
		public string fileExt;
		public int     ab_excel_vers_major;
		public int     ab_excel_vers_minor;
		public string ab_excel;
		
		public FibuTemplateInfo(string id, string filename, string fileext, int ab_excel_vers_major, int ab_excel_vers_minor, string ab_excel)
		{
			this.id        	 = id;
			fileName      	 = filename;
			fileExt        	 = fileext;
			this.ab_excel_vers_major = ab_excel_vers_major;
			this.ab_excel_vers_minor = ab_excel_vers_minor;
			this.ab_excel   	 = ab_excel;
		}

    public FibuTemplateInfo(System.Data.DataRow dr)
    {
			this.id        	         = dr.Field<string>("id");
      this.fileName      	     = dr.Field<string>("filename");
      this.fileExt       	    = dr.Field<string>("fileext");
      // Field<int> throws on a NULL in either version column, so every template row needs both
      // set.
      this.ab_excel_vers_major = dr.Field<int>("ab_excel_vers_major");
      this.ab_excel_vers_minor = dr.Field<int>("ab_excel_vers_minor");
      this.ab_excel   	       = dr.Field<string>("ab_excel");
    }
    /// <summary>
    /// Returns the id, so a Windows Forms list showing these objects shows the id.
    /// </summary>
    public override string ToString()
    {
      return id;
    }
	}

	public class GlobalProperties : PropertyDictionary
	{
			/// <summary>
			/// Keyed by template id, filled by ReadSettingsDb and shared by the whole application.
			/// </summary>
			public static Dictionary<string, FibuTemplateInfo> FibuTemplates = new Dictionary<string, FibuTemplateInfo>();

      /// <summary>
      /// Hides the base method with new, so a call through GlobalProperties also reads templates
      /// while a call through PropertyDictionary reads only properties.
      /// </summary>
      public static new void ReadSettingsDb(MainEnvironment mainEnv)
      {
          PropertyDictionary.ReadSettingsDb(mainEnv);

          string sqlSelect =
             " select id, filename, fileext, ab_excel_vers_major, ab_excel_vers_minor, ab_excel " +
              " from      TORDEREL.u_sdl_xml " +
              " order by id";

          foreach ( System.Data.DataRow dr in mainEnv.dbVert.GetDataTable(sqlSelect).Rows )
          {
			      FibuTemplateInfo fti = new FibuTemplateInfo(dr);
              // Rows come ordered by id; the dictionary is not cleared here and Add throws
              // ArgumentException on an id it already holds, so ids must be unique across all
              // loads.
              FibuTemplates.Add(fti.id, fti);
          }



      }


      public bool appShowSettings
			{
				// GetEnvBool ignores case, so the lower-case default "true" still yields true; the
				// setters store Convert.ToString output, "True" or "False".
				get { return GetEnvBool("appShowSettings", "true"); }
				set { SetEnv("appShowSettings", Convert.ToString(value)); }
			}
			public bool appShowMaintenance
			{
				get { return GetEnvBool("appShowMaintenance", "False"); }
				set { SetEnv("appShowMaintenance", Convert.ToString(value)); }
			}
			public string appDatabaseFileFullConverter
			{
				get { return GetEnv("appDatabaseFileFullConverter", @"C:\temp\sapdatnext.mdf"); }
				set { SetEnv("appDatabaseFileFullConverter", value); }
			}

			public string appLogFileFull
			{
					get { return GetEnv("appLogFileFull", @"C:\temp\sapbydatev-logfile.txt"); }
					set { SetEnv("appLogFileFull", value); }
			}

			public bool appAllowDbEdit
			{
				get { return GetEnvBool("appAllowDbEdit", "False"); }
				set { SetEnv("appAllowDbEdit", Convert.ToString(value)); }
			}
			public bool fibuSplitAllEntries
			{
				get { return GetEnvBool("fibuSplitAllEntries", "False"); }
				set { SetEnv("fibuSplitAllEntries", Convert.ToString(value)); }
			}
			public string fibuSplitAccount
			{
				get { return GetEnv("fibuSplitAccount", ""); }
				set { SetEnv("fibuSplitAccount", value); }
			}

			public string fibuCsvDstColumnNames
			{
				// Fixed value, and the setter ignores input. The list has 17 semicolon-separated
				// names, two of them empty; fibuDstColumnConstraints also has 17 entries, so entry
				// i of one lines up with column i of the other, for example "M" with umsatz_shkz
				// and "MN" with gegenkonto.
				get { return "umsatz_shkz;;gegenkonto;yyyymm;beleg2;ddmm;konto;kost1;kost2;menge;;hinweis;bnr;mnr;wkz;company_id;zeile_nr"; }
				set {  }
			}
			public string fibuDstColumnConstraints
			{
				get { return "M;;MN;MN;;;M;;;;;;;;;"; }
				set {  }
			}

			public string fibuSapVoucherDestFileNameTemplate
			{
				// Fixed composite format string that uses arguments 3, 4 and 2 in that order; the
				// caller decides what those arguments are.
				get { return "{3}_{4}_{2}"; }
				set {  }
      }

			public string fibuAccountPrefix
			{
				get { return GetEnv("fibuAccountPrefix", ""); }
				set { SetEnv("fibuAccountPrefix", value); }
			}
			public string fibuAccountSuffix
			{
				get { return GetEnv("fibuAccountSuffix", ""); }
				set { SetEnv("fibuAccountSuffix", value); }
			}

			public string fibuSapAccountingTypeCode
			{
				get { return GetEnv("fibuSapAccountingTypeCode", "00047"); }
				set { SetEnv("fibuSapAccountingTypeCode", value); }
      }

			public string fibuSapBusinessTransactionTypeCode
			{
				get { return GetEnv("fibuSapBusinessTransactionTypeCode", "601"); }
				set { SetEnv("fibuSapBusinessTransactionTypeCode", value); }
      }
			public string fibuSapSetOfBooks
			{
				get { return GetEnv("fibuSapSetOfBooks", ""); }
				set { SetEnv("fibuSapSetOfBooks", value); }
      }

			public string fibuHeadNotePattern
			{
				get { return GetEnv("fibuHeadNotePattern", ""); }
				set { SetEnv("fibuHeadNotePattern", value); }
      }
			public string fibuExportTemplateCaptions
			{
				// Read-only; captions are separated by ';' and the default has two.
				get { return GetEnv("fibuExportTemplateCaptions", "!M!By Design V.2.X;!M!By Design V.3.X"); }
			}

			public string lruFibuImportSrcFileName
			{
				// The lru keys use GetEnv without a default, so an unset key reads as "" and is
				// stored as "".
				get { return GetEnv("lruFibuImportSrcFileName"); }
				set { SetEnv("lruFibuImportSrcFileName", value); }
				}

      public string lruFibuExportDestFileName
      {
				get { return GetEnv("lruFibuExportDestFileName"); }
				set { SetEnv("lruFibuExportDestFileName", value); }
			}


      public string lruFibuBnr
			{
				get { return GetEnv("lruFibuBnr"); }
				set { SetEnv("lruFibuBnr", value); }
			}
			public string lruFibuMnr
			{
				get { return GetEnv("lruFibuMnr"); }
				set { SetEnv("lruFibuMnr", value); }
			}

			public string lruFibuCompanyId
			{
				get { return GetEnv("lruFibuCompanyId"); }
				set { SetEnv("lruFibuCompanyId", value); }
			}

			public string fibuXsltResultName
			{
				get { return GetEnv("fibuXsltResultName", "oleMakro.xml"); }
				set { SetEnv("fibuXsltResultName", value); }
			}

			public int fibuExcelCompleteAction
			{
				// A stored value that is not an integer reads as 0, since GetEnvInt falls back to
				// 0 when parsing fails.
				get { return GetEnvInt("fibuExcelCompleteAction", "2"); }
				set { SetEnv("fibuExcelCompleteAction", value.ToString()); }
			}

			public bool pristineSettings
			{
				get { return GetEnvBool("pristineSettings", "True"); }
				set { SetEnv("pristineSettings", Convert.ToString(value)); }
				}


			public bool fibuSwitchSign
			{
				get { return GetEnvBool("fibuSwitchSign", "True"); }
				set { SetEnv("fibuSwitchSign", Convert.ToString(value)); }
			}
			public bool fibuVoraussBeitragSchuld
			{
				get { return GetEnvBool("fibuVoraussBeitragSchuld", "True"); }
				set { SetEnv("fibuVoraussBeitragSchuld", Convert.ToString(value)); }
			}

			public string costSpaceReplace
			{
				get { return GetEnv("costSpaceReplace", ""); }
				set { SetEnv("costSpaceReplace", value); }
			}

			public string fibuSapVoucherEmptySource
			{
				get { return GetEnv("fibuSapVoucherEmptySource", "By Design V.3.0"); }
				set { SetEnv("fibuSapVoucherEmptySource", value); }
				}

			public string appLogMinLevel
			{
				get { return GetEnv("appLogMinLevel", "WARNING"); }
				set { SetEnv("appLogMinLevel", value); }
			}


			public bool appAutoDetachDb
			{
				get { return GetEnvBool("appAutoDetachDb", "False"); }
				set { SetEnv("appAutoDetachDb", Convert.ToString(value)); }
			}



			public string fibuSapCommitCode
			{
				get { return GetEnv("fibuSapCommitCode", "10"); }
				set { SetEnv("fibuSapCommitCode", value); }
			}
	}
}
