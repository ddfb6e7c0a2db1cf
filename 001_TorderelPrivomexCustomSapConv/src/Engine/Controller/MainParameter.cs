/*
 * Settings for one run that MainEnvironment reads to build its logger and database connection: log
 * directory and file, log level, converter database name and a few switches.
 */
using System;
using System.IO;

using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.CuteBase;

namespace Torderel.Privomex.Custom.SapConv.Engine.Controller
{
    public class MainParameter
    {
        private string _logDir = "D:\\";
        private string _logFile = "sapdatev.log";

        private string _appLogLevel = "WARNING";

        /// <summary>
        /// Converter Datenbank
        /// </summary>
        public string ConverterDbFileName
        {
            get;
            set;
        }

        public string LogFile
        {
            get { return _logFile; }
            set { _logFile = value; }
        }

        public string LogDir
        {
            get { return _logDir; }
            set { _logDir = value; }
        }
        /// <summary>
        /// Joins directory and file with Path.Combine; a null part is replaced by "" in its field
        /// for good, so with both null the result is "" and no log writer gets attached.
        /// </summary>
        public string LogFileName
        {
            get
            {
                if (_logDir == null)
                {
                    _logDir = "";
                }

                if (_logFile == null)
                {
                    _logFile = "";
                }
                return System.IO.Path.Combine(_logDir, _logFile);
            }
        }

        public string AppLogLevel
        {
            get { return _appLogLevel; }
            set { _appLogLevel = value; }
        }


        public bool AutoDetach = false;

        /// <summary>
        /// Parsed through StringUtil.StrToBool; getAutoDetach writes it back with
        /// StringUtil.BoolToStr.
        /// </summary>
        public void setAutoDetach(string sBool)
        {
            AutoDetach = StringUtil.StrToBool(sBool);
        }

        public string getAutoDetach()
        {
            return StringUtil.BoolToStr(AutoDetach);
        }

        public bool AllowDbEdit { get; set; }



        public string KonfigDir { get; set; }


        public MainParameter()
        {
        }
    }
}
