/*
 * Gives the whole program one shared LogBase through static methods. Each static method forwards
 * to the single instance, so callers write Log.Info(...) without holding a reference, and the
 * formatted text that LogBase returns is dropped. Output goes only to listeners added through
 * Log.instance, so nothing is written until one is registered.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Torderel.Privomex.Custom.CuteBase
{
    /// <summary>
    /// Statischer Zugriff auf das Ablaufprotokoll (Singleton).
    /// </summary>
    public class Log : LogBase
    {
        
        private static Log singleton = null;

        /// <summary>
        /// Starts with DEBUG as the filter threshold and with its own empty listener list, which
        /// takes the place of the list the base class created.
        /// </summary>
        private Log()
        {
            this.MinSeverity = Severity.DEBUG;
            this.TraceListeners = new System.Collections.Generic.List<System.Diagnostics.TraceListener>();
        }

        /// <summary>
        /// Created on first access and kept for the rest of the run.
        /// </summary>
        public static Log instance
        {
            get
            {
                if (singleton == null)
                {
                    singleton = new Log();
                }
                return singleton;
            }
        }

        static Log()
        {
        }

        /// <summary>
        /// Writes msg unchanged to every listener, with no timestamp, no severity and no
        /// MinSeverity filter.
        /// </summary>
        public static void WriteLine(string msg)
        {
            instance.Append(msg);
        }


        public static void Info(string msg)
        {
            instance.Append(msg, Severity.INFO);
        }

        public static void Info(object sender, string method, string msg)
        {
            instance.Append(Severity.INFO, sender, method, null, msg);
        }


        public static void Info(object sender, string method, Exception ex, string msg)
        {
            instance.Append(Severity.INFO, sender,  method, ex, msg);
        }



        public static void Debug(string msg)
        {
            instance.Append(msg, Severity.DEBUG);
        }

        public static void Debug(object sender, string method, string msg)
        {
            instance.Append(Severity.DEBUG, sender, method, null, msg);
        }


        public static void Debug(object sender, string method, Exception ex, string msg)
        {
            instance.Append(Severity.DEBUG, sender, method, ex, msg);
        }


        public static void Warning(string msg)
        {
            instance.Append(msg, Severity.WARNING);
        }

        public static void Warning(object sender, string method, string msg)
        {
            instance.Append(Severity.WARNING, sender, method, null, msg);
        }


        public static void Warning(object sender, string method, Exception ex, string msg)
        {
            instance.Append(Severity.WARNING, sender, method, ex, msg);
        }



        public static void Error(string msg)
        {
            instance.Append(msg, Severity.ERROR);
        }


        /// <summary>
        /// Passes a null message, so the entry holds only sender, method and the exception chain.
        /// </summary>
        public static void Error(object sender, string method, Exception ex)
        {
            instance.Append(Severity.ERROR, sender, method, ex, null);
        }

        public static void Error(object sender, string method, Exception ex, string msg)
        {
            instance.Append(Severity.ERROR, sender, method, ex, msg);
        }

        public static void Fatal(string msg)
        {
            instance.Append(msg, Severity.FATAL);
        }

        public static void Fatal(object sender, string method, Exception ex, string msg)
        {
            instance.Append(Severity.FATAL, sender, method, ex, msg);
        }

        public static void Panic(string msg)
        {
            instance.Append(msg, Severity.PANIC);
        }

        public static void Panic(object sender, string method, Exception ex, string msg)
        {
            instance.Append(Severity.PANIC, sender, method, ex, msg);
        }
    }

}
