/*
 * Formats log entries, spreads them to a set of TraceListeners, and supplies a listener that
 * appends to a dated file. The severity methods go through Append(severity, sender, method, ex,
 * msg), which builds a "'sender'.method: text" line with the exception chain. That line passes to
 * Append(msg, severity), which drops entries below MinSeverity and puts the timestamp and severity
 * name in front. Append(msg) then calls WriteLine on every listener. LogWriter fixes its file name
 * with today's date when the name is set, deletes matching files older than 90 days, and opens,
 * appends to and closes the file on each write.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text;
using System.IO;

namespace Torderel.Privomex.Custom.CuteBase
{


    public class LogBase : ILog
    {

           /// <summary>
        /// Adds trace listener.
        /// </summary>
        /// <param name="tl">The tl.</param>
        public void addTraceListener(TraceListener tl)
        {
            // A listener already in the list is not added twice, so each entry reaches it only
            // once.
            if (TraceListeners.Contains(tl))
            {
                return;
            }

            TraceListeners.Add(tl);
        }

        /// <summary>
        /// Removes trace listener.
        /// </summary>
        /// <param name="tl">The tl.</param>
        public void removeTraceListener(TraceListener tl)
        {
            // Removing a listener that is not in the list does nothing.
            if (!TraceListeners.Contains(tl))
            {
                return;
            }

            TraceListeners.Remove(tl);
        }
        /// <summary>
        /// Walks the exception and its InnerException chain and adds an "Ursache:" block with
        /// source, message and stack trace for each one. It stops at null, or at an exception that
        /// is its own inner exception. A null argument yields the empty string.
        /// </summary>
        public static string ExceptionText(Exception e)
        {
            StringBuilder sb = new StringBuilder();
            while (e != null)
            {
                sb.Append("\r\nUrsache:");
                sb.Append(e.Source + "\r\n" + e.Message + "\r\n" + e.StackTrace);
                if (e.InnerException == e)
                {
                    break;
                }
                e = e.InnerException;
            }
            return sb.ToString();
        }
        /// <summary>
        /// Compares by the enum's order; on a tie sev2 is returned.
        /// </summary>
        public static Severity max(Severity sev1, Severity sev2)
        {
            if (sev1 > sev2)
            {
                return sev1;
            }
            return sev2;
        }
        public static String getSeverityName(Severity sev)
        {
            switch (sev)
            {
                case Severity.DEBUG: return "DEBUG";
                case Severity.INFO: return "INFO";
                case Severity.WARNING: return "WARNING";
                case Severity.ERROR: return "ERROR";
                case Severity.FATAL: return "FATAL";
                case Severity.PANIC: return "PANIC";
                default: return "";
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive; any other text, including "debug", yields
        /// default(Severity).
        /// </summary>
        public static Severity getSeverityCode(String sev)
        {
            switch (sev)
            {
                case "DEBUG": return Severity.DEBUG;
                case "INFO": return Severity.INFO;
                case "WARNING": return Severity.WARNING;
                case "ERROR": return Severity.ERROR;
                case "FATAL": return Severity.FATAL;
                case "PANIC": return Severity.PANIC;
                default: return default(Severity);
            }
        }

        /// <summary>
        /// Append(msg, severity) discards entries whose severity is lower than this value.
        /// </summary>
        public Severity MinSeverity {get; set;}

        public string Append(Severity severity, object sender, string method, Exception ex, string msg)
        {
            // The sender's type name identifies the source, except that a string sender is used as
            // the text itself.
            string senderName = "";
            if (sender != null)
            {
                senderName = sender.GetType().Name;
                if (senderName.Equals("String"))
                {
                    senderName = (string)sender;
                }
            }


            if (method == null)
            {
                method = "";
            }

            // Placeholders {2} and {3} are added only when there is a message or an exception, and
            // String.Format ignores unused arguments, so the same four arguments are always
            // passed. Example: sender "Import", method "Run", msg "done" and a null ex give
            // "'Import'.Run: done".
            StringBuilder fmt = new StringBuilder();
            fmt.Append("'{0}'.{1}: ");
            if ((msg != null) && (msg.Length > 0))
            {
                fmt.Append("{2}");
            }
            if (ex != null)
            {
                fmt.Append("\r\n{3}");
            }

            // msg goes in as an argument and not into the format string, so braces inside it are
            // printed as they are.
            String text = String.Format(fmt.ToString(), senderName, method, msg, ExceptionText(ex));

            return this.Append(text, severity);
        }


        /// <summary>
        /// Builds local time (yyyy-MM-dd HH:mm:ss), a tab, the severity name, a tab, and then the
        /// message.
        /// </summary>
        public String FormatMessage(string msg, Severity severity)
        {
            String sev = getSeverityName(severity);

            return String.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}", DateTime.Now, sev, msg);
        }


        /// <summary>
        /// Returns the line exactly as it was sent to the listeners, or the empty string when the
        /// entry was filtered out; the severity methods pass this value on.
        /// </summary>
        public string Append(string msg, Severity severity)
        {
            if (severity < MinSeverity)
            {
                return "";
            }
            String text = FormatMessage(msg, severity);

            Append(text);
            return text;
        }



        /// <summary>
        /// Appends the specified text.
        /// </summary>
        /// <param name="msg">The text.</param>
        public void Append(string msg)
        {
            // Alle Listener informieren, dass ein Text eingetroffen ist.
            foreach (TraceListener l in TraceListeners)
            {
                // No filtering happens at this step; WriteLine(string) and Log.WriteLine enter
                // here directly. Every listener gets the same line, in list order.
                l.WriteLine(msg);
            }
        }
        public void WriteLine(string msg)
        {
            Append(msg);
        }

        public String Info(string msg)
        {
                return Append(msg, Severity.INFO);

        }

        public String Info(object sender, string method, Exception ex, string msg)
        {
            return Append(Severity.INFO, sender, method, ex, msg);
        }

        public String Info(object sender, string method, string msg)
        {
            return Append(Severity.INFO, sender, method, null, msg);
        }


        public String Debug(string msg)
        {
            return Append(msg, Severity.DEBUG);
        }

        public String Debug(object sender, string method, string msg)
        {
            return Append(Severity.DEBUG, sender, method, null, msg);
        }

        public String Debug(object sender, string method, Exception ex, string msg)
        {
            return Append(Severity.DEBUG, sender, method, ex, msg);
        }


        public String Warning(string msg)
        {
            return Append(msg, Severity.WARNING);
        }

        public String Warning(object sender, string method, string msg)
        {
            return Append(Severity.WARNING, sender, method, null, msg);
        }


        public String Warning(object sender, string method, Exception ex, string msg)
        {
            return Append(Severity.WARNING, sender, method, ex, msg);
        }


        public String Error(string msg)
        {
            return Append(msg, Severity.ERROR);
        }

        public String Error(object sender, string method, Exception ex)
        {
            return Append(Severity.ERROR, sender, method, ex, null);
        }


        public String Error(object sender, string method, Exception ex, string msg)
        {
            return Append(Severity.ERROR, sender, method, ex, msg);
        }


        public String Fatal(string msg)
        {
            return Append(msg, Severity.FATAL);
        }

        public String Fatal(object sender, string method, Exception ex, string msg)
        {
            return Append(Severity.FATAL, sender, method, ex, msg);
        }


        public String Panic(string msg)
        {
            return Append(msg, Severity.PANIC);
        }

        public String Panic(object sender, string method, Exception ex, string msg)
        {
            return Append(Severity.PANIC, sender, method, ex, msg);
        }

        public void AddListener(TraceListener tl)
        {
            addTraceListener(tl);
        }

        public void RemoveListener(TraceListener tl)
        {
            removeTraceListener(tl);
        }

        /// <summary>
        /// Log's constructor replaces this list with a new empty one.
        /// </summary>
        protected List<TraceListener> TraceListeners = new List<TraceListener>();
    }


    /// <summary>
    /// TraceListener, der in eine Logdatei mit dem Tagesdatum im Dateinamen schreibt
    /// </summary>

    public class LogWriter : TraceListener
    {
        // Kodierung der Logfiles. "windows-1252" für west-europäische Sprachen mit Umlauten
        private Encoding encoding;

        /// <summary>
        /// Holds the name after the date has been added; the setter never stores the raw value.
        /// </summary>
        private string _logFullName = "log.txt";
        /// <summary>
        /// Setting the name deletes old matching files and adds today's date. The date is fixed at
        /// that moment, so a writer still running after midnight keeps writing to the earlier day's
        /// file until the name is set again.
        /// </summary>
        public string LogFileFullName
        {
            get
            {
                return _logFullName;
            }
            set
            {
                _logFullName = LogNameRotate(value);
            }
        }

        public LogWriter()
            :
            this("log.txt")
        { }

        public LogWriter(string logFileFullName)
            :
            this(logFileFullName, "windows-1252")
        { }

        /// <summary>
        /// The name is set before the encoding, so the old-file cleanup runs during construction;
        /// Encoding.GetEncoding throws for an unknown encoding name.
        /// </summary>
        public LogWriter(string logFileFullName, string encodingName)
        {
            this.LogFileFullName = logFileFullName;
            this.encoding = Encoding.GetEncoding(encodingName);
        }


        /// <summary>
        /// Liefert unabhängig vom Plarintext-Parameter einen korrekten Log-Namen inkl Datum im Filenamen
        /// </summary>
        /// <param name="logFileFullName"></param>
        /// <returns></returns>
        private string LogNameRotate(string logFileFullName)
        {
            // A null directory is treated as empty, which below means the current directory.
            string path = Path.GetDirectoryName(logFileFullName);
            if (path == null) path = "";
            string fileName = Path.GetFileNameWithoutExtension(logFileFullName);
            string extension = Path.GetExtension(logFileFullName);

            DateTime now = DateTime.Now;

            // *** alte Logfiles (älter als 90 Tage) löschen

            DateTime keepDate = now.AddDays(-90);
            // yyyyMMdd text sorts in date order, so a plain string comparison against this cutoff
            // finds the files dated more than 90 days back.
            string keepDateText = keepDate.ToString("yyyyMMdd");

            string pathAndName = Path.Combine(path, fileName);
            int pathAndNameLen = pathAndName.Length;

            // Without a directory, GetFiles(".") returns names prefixed with the current
            // directory, so checkfile strips them to the bare file name to match pathAndName. A
            // folder that does not exist yet holds no old files.
            string dir = path.Length > 0 ? path : ".";
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
            foreach (string file in files)
            {
                string checkfile = path.Length > 0 ? file : Path.GetFileName(file);
                // Only names of exactly base plus eight characters plus extension qualify, which
                // leaves the undated base file and other names alone. Example: for "log.txt", the
                // base "log" (3) and ".txt" (4) give a length of 15, and the eight characters from
                // index 3 are compared with the cutoff.
                if (checkfile.StartsWith(pathAndName) && checkfile.EndsWith(extension) // like log*.txt
                    && checkfile.Length == pathAndNameLen + 8 + extension.Length       // format  log20141216.txt
                    && checkfile.Substring(pathAndNameLen, 8).CompareTo(keepDateText) < 0
                 )
                {
                    // A failed delete, for example of a file in use, is ignored so that logging
                    // can still start.
                    try
                    {
                        File.Delete(checkfile);
                    }
                    catch { /* aus Gründen der Fehlertoleranz bei Legacy-Jobs ersatzlos ignorieren */ }
                }
            }

            // *** Set the time stamp

            string dateText = now.ToString("yyyyMMdd");
            // Example: "logs\job.txt" becomes "logs\job" followed by today's yyyyMMdd and ".txt".
            string fullLogName = fileName + dateText + extension;         // e.g. log20130307.txt

            return Path.Combine(path, fullLogName);
        }


        /// <summary>
        /// Writes a message to the Log-File including the Errorhandling
        /// </summary>
        /// <param name="msg">text msg fo the Log-File</param>
        public override void Write(string msg)
        {
            try
            {
                // Opens, appends and closes on every call, so no file handle is held between
                // entries.
                StreamWriter writer = new StreamWriter(this.LogFileFullName, true, this.encoding);
                writer.Write(msg);
                writer.Close();
            }
            catch
            {
                // If the file can't be written, the text goes to the console instead and is not
                // retried.
                Console.WriteLine("*** Cannot write to Logfile '" + this.LogFileFullName + "'. Original Message below:");
                Console.WriteLine(msg);
            }
        }

        public override void WriteLine(string line)
        {
            try
            {
                StreamWriter writer = new StreamWriter(this.LogFileFullName, true, this.encoding);
                writer.WriteLine(line);
                writer.Close();
            }
            catch
            {
                Console.WriteLine("*** Cannot write to Logfile '" + this.LogFileFullName + "'. Original Message below:");
                Console.WriteLine(line);
            }
        }
    }
}
