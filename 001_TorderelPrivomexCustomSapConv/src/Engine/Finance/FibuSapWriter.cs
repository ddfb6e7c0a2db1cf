/*
 * Exports the journal rows held in u_sdl_fibu_export as a posting voucher. Execute loads an XSLT
 * stored under the template key in u_sdl_xml and turns the export table into an XML document. It
 * transforms that document with parameters naming the Excel template path, the output name and the
 * header values. The resulting fill instructions are then performed by an OLE Excel object. Each
 * step is recorded with progmark so a failure message names the step reached, and errors become a
 * failing Result and tracker entry instead of propagating.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;
using System.Text;
using System.Windows.Forms;

using System.Data.SqlClient;
using System.Data;

using Torderel.Privomex.Custom.CuteBase;
using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.SapConv.Platform;
using Torderel.Privomex.Custom.SapConv.Engine;

namespace Torderel.Privomex.Custom.SapConv.Engine.Finance {
    /// <summary>
    /// Steuerung des Datenexport an SAP.
    /// </summary>
    public class FibuSapWriter : EngineBase {

        public FibuSapWriter(FibuEnvironment fibuEnv) : base(fibuEnv) {
            // Either failing CheckOB call makes the constructor throw, so no writer is created for
            // a blocked key pair; _bnr and _mnr come from the base class.
            if (!Common.Nuko.CheckOB( _bnr, _mnr, "P0000134", "0101")
                || !Common.Nuko.CheckOB( _bnr, _mnr, AppConsts.PRIVOMEX_PARENT_ID, "0101")) {
                throw new HumanException("Die Berater / Mandantennummer " + _bnr + "/" + _mnr + " ist durch die Nutzungskontrolle gesperrt.", 12002);
            }
        }

        public string ExcelTemplateFileName {
            get { return _fibuEnv.Parameter.ExcelVoucherTemplateFileName; }
        }

        public string SapHeaderNote {
            get { return _fibuEnv.Parameter.HeaderNote; }
        }

        public string SapSetOfBooks {
            get { return _fibuEnv.Parameter.SetOfBooks; }
        }

        public string SapAccountingDocumentTypeCode {
            get { return _fibuEnv.Parameter.AccountingDocumentTypeCode; }
        }

        public string SapBusinessTransactionTypeCode {
            get { return _fibuEnv.Parameter.BusinessTransactionTypeCode; }
        }

        public string SapCommitCode {
            get { return _fibuEnv.Parameter.CommitCode; }
        }

        public Result Execute() {
            string progmarkGraph = "";
            try {
                // progmarkGraph always holds the label of the last step started, which the catch
                // block quotes in its message.
                progmark(out progmarkGraph, "XSLT laden");

                string sapCompanyId = _fibuEnv.Parameter.SapCompanyId;
                string exportFileNameBase = _fibuEnv.Parameter.ExportFileNameBase;
                int beraterNr, mandantNr;
                beraterNr = _fibuEnv.Parameter.Berater;
                mandantNr = _fibuEnv.Parameter.Mandant;
                // Tracking is bound to the session and keys here and cleared in finally, so
                // entries added during the export carry this context.
                _trk.setTrack(_fibuEnv.Parameter.SessionId, "FinanceExport", beraterNr, mandantNr, 0, "");

                string mark = String.Format("Export({0},{1})", sapCompanyId, exportFileNameBase);
                progmark(out progmarkGraph, mark);
                _log.Info(mark);

                TextReader tr;
                TextWriter tw;

                string templateName = this.ExcelTemplateFileName;
                // The key must be both configured in FibuTemplates and stored in u_sdl_xml. The
                // configured entry supplies the file name and extension of the Excel template in
                // the Content folder beside the executable, while the database row supplies the
                // XSLT text.
                if(!GlobalProperties.FibuTemplates.ContainsKey(templateName)) {
                    throw new Exception("Die SAP-Vorlage '" + templateName +"' wurde nicht gefunden. \r\nPrüfen Sie die Einstellung im Menu Extras\\Einstellungen\\Finanzbuchhaltung.");
                }
                FibuTemplateInfo templateInfo = GlobalProperties.FibuTemplates[ExcelTemplateFileName];
                string templateFullName = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Content\\" + templateInfo.fileName + templateInfo.fileExt);

                // Single quotes are doubled so that a key containing one still forms a valid SQL
                // literal.
                String xlsContent = _dbVert.GetBlobString("select xmltext from u_sdl_xml where id = '" + templateName.Replace("'", "''") + "'");
                if (String.IsNullOrEmpty(xlsContent)) {
                    throw new Exception("Die SAP-Vorlage '" + templateName + "' wurde nicht gefunden. \r\nPrüfen Sie die Einstellung im Menu Extras\\Einstellungen\\Finanzbuchhaltung.");
                }
                tr = new StringReader(xlsContent);

                tw = new StringWriter();

                progmark(out progmarkGraph, "Daten nach XML wandeln");

                XmlDataDocument xmlDoc = DumpDbToDom();
                // An empty export table ends the run as a success with only a warning, so Excel is
                // never started.
                if (xmlDoc == null) {
                    _trk.addTrack(Facility.Bca_Common, Severity.Warn, "Es liegen keine Daten zum Export vor.");
                    return Result.OK;
                }


                progmark(out progmarkGraph, "Füllanweisungen erstellen");

                XsltArgumentList xArgList = new XsltArgumentList();

                // The names are the stylesheet's parameter names, and the empty string is their
                // namespace URI. CompanyID is added only when set, so otherwise the stylesheet's
                // declared default, if any, applies; a null header note is passed as an empty
                // string.
                xArgList.AddParam("SapVoucherTemplate", "", templateFullName);
                xArgList.AddParam("SapVoucherSaveAs", "", exportFileNameBase);

                if (!String.IsNullOrEmpty(sapCompanyId))
                    xArgList.AddParam("CompanyID", "", sapCompanyId);

                xArgList.AddParam("HeaderNoteText", "", SapHeaderNote ?? "");
                xArgList.AddParam("AccountingDocumentTypeCode", "", SapAccountingDocumentTypeCode);
                xArgList.AddParam("BusinessTransactionTypeCode", "", SapBusinessTransactionTypeCode);
                xArgList.AddParam("SetOfBooks", "", SapSetOfBooks);

                // The commit code setting is passed under the parameter name
                // AccountingClosingStepCode.
                xArgList.AddParam("AccountingClosingStepCode", "", SapCommitCode);
                // OleXlDom reads the decimal amounts with the current culture's separator.
                xArgList.AddParam("DecimalSeparator", "", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

                Transform(tw, xmlDoc, tr, xArgList);
                tw.Close();
                tr.Close();

                // StringWriter.ToString still returns the written text after Close.
                string srcXml = tw.ToString();
                _log.Debug(this, "Execute", srcXml);

                tr = new StringReader(srcXml);
                progmark(out progmarkGraph, "Füllanweisungen ausführen");

                // The fill instructions are parsed again from this text; false goes into the OLE
                // object's UseExcel9795Format.
                OleDrive(tr, false); // bei Base verwenden wir immer Xl97
                tr.Close();

                _trk.addAudit("Buchungsbeleg exportiert");
          
                return Result.OK;
            } catch (Exception ex) {
                _log.Error(this, "Execute", ex);
                string msgText = "Fehlschlag bei Buchungsbeleg-Export (" + progmarkGraph + "):\r\n"
                    + ex.Message;
                _trk.addTrack(Facility.Bca_Common, Severity.Fail, msgText);
                return new Result(msgText, ex);
            }
            finally {
                // Runs on success, on the empty-data return and on failure alike.
                _trk.setEmpty();
            }
        }

        /// <summary>
        /// Reads every row of u_sdl_fibu_export into a DataSet named FiBuDataSet with table
        /// JournalEntries, and these names become the element names the stylesheet sees. Returns
        /// null when the table has no rows so that Execute can stop early.
        /// </summary>
        public XmlDataDocument DumpDbToDom() {

            String sqlAll = "select * from u_sdl_fibu_export ";
            DataSet prjDataset = new DataSet("FiBuDataSet");
            SqlDataAdapter sqd = new SqlDataAdapter(sqlAll, _dbVert.Connection);
            sqd.Fill(prjDataset, "JournalEntries");
            if (prjDataset.Tables[0].Rows.Count == 0)
                return null;

            return new XmlDataDocument(prjDataset);
        }

        /// <summary>
        /// XSLT-Transformation ausführen.
        /// </summary>
        public void Transform(TextWriter dstWriter, IXPathNavigable xmlDoc,
            TextReader xlsReader, XsltArgumentList xArgs) {
            // Compiles the stylesheet from the reader and writes its output through an XmlWriter
            // over dstWriter; the caller closes both text streams.
            XslCompiledTransform xsltProc = new XslCompiledTransform();
            XmlReader xRdr = XmlReader.Create(xlsReader);

            xsltProc.Load(xRdr);

            XmlWriter xWrtr = XmlWriter.Create(dstWriter);
            xsltProc.Transform(xmlDoc, xArgs, xWrtr);
        }

        /// <summary>
        /// OLE-Excel Archantrieb
        /// </summary>
        public void OleDrive(TextReader srcReader, bool useXl95Format) {
            // stage records the step reached. Only a failure while getting the OLE Excel object
            // (stage 1) is reported as Excel not starting. Failures while performing the
            // instructions or finishing are rethrown to Execute.
            int stage = 0;

            XmlReader xRdr = XmlReader.Create(srcReader);
            XmlDocument xDocFill = new XmlDocument();
            xDocFill.Load(xRdr);

            try {
                stage = 1;
                IOleExcelDom oleXl = EnterpriseAdapter.GetOleXlDom();
                oleXl.UseExcel9795Format = useXl95Format;
                stage = 2;
                oleXl.perform(xDocFill); // fertig spielen ;)
                stage = 3;
                switch (_fibuEnv.Parameter.ExcelCompleteAction) {
                    case 0:
                        oleXl.dispose();
                        break;
                    case 1:
                        oleXl.setExcelWindow(0); // 0 == normal, 1 == min, 2 == max
                        break;
                }
            } catch (Exception ex) {
                if (stage == 1) {
                    string msg = "Microsoft Excel konnte nicht gestartet werden.";
                    _log.Error(this, "OleDrive", ex, msg);
                    throw new HumanException(msg);
                }
                else {
                    throw ex;
                }
            }
        }
    }
}
