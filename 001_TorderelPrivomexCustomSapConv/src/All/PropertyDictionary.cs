/*
 * A process-wide string settings store in one static dictionary, guarded by locking on that
 * dictionary. Values come in from the u_sdl_property table or a tab-separated text file and go
 * back out the same two ways; typed getters parse the strings into bool or int. Every getter given
 * a default stores that default when the key is missing, so the saved set grows with each property
 * read. Nested calls take the same lock again, which Monitor allows on the same thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Torderel.Privomex.Custom.CuteBase;
using System.Data;
using Torderel.Privomex.Custom.SapConv.Engine.Controller;

namespace Torderel.Privomex.Custom.SapConv.All
{
    public class PropertyDictionary
    {
        private static Dictionary<string, string> _env = new Dictionary<string, string>();


        protected static void SetEnv(string key, string value)
        {
            lock (_env)
            {
                _env[key] = value;
            }
        }

        public static bool GetEnvBool(string key)
        {
            lock (_env)
            {
                return GetEnvBool(key, "False");
            }
        }

        /// <summary>
        /// Boolean.TryParse ignores case and surrounding whitespace; any other text, including "1"
        /// or "yes", gives false.
        /// </summary>
        public static bool GetEnvBool(string key, string defaultVal)
        {
            lock (_env)
            {
                string sb = GetEnv(key, defaultVal);
                bool b = false;
                Boolean.TryParse(sb, out b);
                return b;
            }
        }


        public static int GetEnvInt(string key)
        {
            lock (_env)
            {
                return GetEnvInt(key, "0");
            }
        }

        /// <summary>
        /// Example: stored "2" gives 2, while stored "abc" or "" gives 0.
        /// </summary>
        public static int GetEnvInt(string key, string defaultVal)
        {
            lock (_env)
            {
                string s = GetEnv(key, defaultVal);
                int i = 0;
                Int32.TryParse(s, out i);
                return i;
            }
        }

        public static string GetEnv(string key)
        {
            lock (_env)
            {
                return GetEnv(key, "");
            }
        }

        /// <summary>
        /// A key already present returns its stored value even when that is null, as happens for a
        /// NULL prop_value read from the database.
        /// </summary>
        public static string GetEnv(string key, string defaultVal)
        {
            lock (_env)
            {
                string value;
                if (_env.TryGetValue(key, out value))
                {
                    return value;
                }
                else
                {
                    // Storing the default makes later reads return it and the write methods save
                    // it.
                    _env.Add(key, defaultVal);
                    return defaultVal;
                }
            }
        }

        /// <summary>
        /// Replaces the whole store with the table's rows. Every failure is swallowed: a query
        /// failing after Clear leaves the store empty, so each getter falls back to its default.
        /// </summary>
        public static void ReadSettingsDb(MainEnvironment mainEnv)
        {
            try
            {
                lock (_env)
                {
                    _env.Clear();

                    string sqlSelect =
                        " select prop_name, prop_value from TORDEREL.u_sdl_property";

                    DataTable dt = mainEnv.dbVert.GetDataTable(sqlSelect);
                    foreach (DataRow row in dt.Rows)
                    {
                        try
                        {
                            // A NULL name makes SetEnv throw, and only that row is skipped.
                            string key = row[0] as string;
                            string val = row[1] as string;

                            SetEnv(key, val);
                        }
                        catch
                        {
                        }
                    }
                    dt.Dispose();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Upserts every stored pair through SetDbProperty; a failing pair is skipped silently and
        /// the rest are still written.
        /// </summary>
        public static void WriteSettingsDb(MainEnvironment mainEnv)
        {
            lock (_env)
            {
                foreach (KeyValuePair<string, string> pair in _env)
                {
                    try
                    {
                        mainEnv.SetDbProperty(pair.Key, pair.Value);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Merges into the store without clearing it: lines whose trimmed text starts with ';' are
        /// comments, every other line splits at its first tab into key and value, and lines without
        /// a tab are ignored. A missing or unreadable file is swallowed. Example:
        /// "fibuSapCommitCode&lt;tab&gt;10" sets that key to "10".
        /// </summary>
        public static void ReadSettingsFile(string fileName)
        {
            try
            {
                lock (_env)
                {
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(fileName))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (line.Trim().StartsWith(";"))
                            {
                                continue;
                            }
                            int pos = line.IndexOf('\t');
                            if (pos >= 0)
                            {
                                string key = line.Substring(0, pos);
                                string val = line.Substring(pos + 1);
                                _env[key] = val;
                            }
                        }
                        sr.Close();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes two comment lines, then one key, tab, value line per entry, in the form
        /// ReadSettingsFile reads back; a null value comes back as "". Exceptions reach the caller.
        /// </summary>
        public static void WriteSettingsFile(string fileName)
        {
            lock (_env)
            {
                using (StreamWriter sw = new StreamWriter(fileName))
                {
                    sw.WriteLine("; Application Settings");
                    sw.WriteLine(";");
                    foreach (KeyValuePair<string, string> pair in _env)
                    {
                        sw.Write(pair.Key);
                        sw.Write('\t');
                        sw.WriteLine(pair.Value);
                    }
                    sw.Close();
                }
            }
        }
    }
}
