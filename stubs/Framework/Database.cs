/*
 * Stand-in for the maker's database attach layer. A database "file" (.MDF) here is a small file
 * in the data folder that names a database on the SQL Server stand-in (stubs/SqlServer): the
 * database is the file's full path without extension, upper-cased. Creating it runs the setup scripts
 * that a dbmake.xml lists; detaching closes the pooled connections, deleting drops the database
 * and removes the file.
 *
 * Settings: SQLSTANDIN_PORT, the port of the SQL Server stand-in on 127.0.0.1 (default 14330).
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace De.Torderel.CPWS.Framework.Utils {
	/// <summary>
	/// An attached database: the path of its file and a connection to it (not opened).
	/// </summary>
	public class DBConnection {
		public DBConnection(string databasePathName) {
			DatabasePathName = databasePathName;
			Connection = new SqlConnection(DBAccess.ConnectionString(DBAccess.DatabaseName(databasePathName)));
		}

		public string DatabasePathName { get; private set; }
		public SqlConnection Connection { get; private set; }
	}

	/// <summary>
	/// Names the database files that detach and delete work on.
	/// </summary>
	public class ConnectionManager {
		private readonly Dictionary<string, string> _paths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public string AddNewGenerateKey(string dbPath, string keyName) {
			lock (_paths) {
				_paths[keyName] = dbPath;
			}
			return keyName;
		}

		public string GetPath(string key) {
			lock (_paths) {
				string path;
				return _paths.TryGetValue(key, out path) ? path : null;
			}
		}
	}

	public static class DBAccess {
		/// <summary>
		/// the database of a file: its full path without extension, upper-cased
		/// </summary>
		public static string DatabaseName(string dbPath) {
			return Path.ChangeExtension(Path.GetFullPath(dbPath), null).ToUpperInvariant();
		}

		public static string ConnectionString(string database) {
			string port = Environment.GetEnvironmentVariable("SQLSTANDIN_PORT");
			SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();
			sb.DataSource = "tcp:127.0.0.1," + (String.IsNullOrEmpty(port) ? "14330" : port);
			sb.InitialCatalog = database;
			sb.UserID = "TORDEREL";
			sb.Password = "TORDEREL";
			sb.Encrypt = false;
			return sb.ConnectionString;
		}

		/// <summary>
		/// a connection to the database of an attached file; null with a message when the file is missing
		/// </summary>
		public static DBConnection GetConnection(string dbName, string schema, out string errMsg) {
			if (!File.Exists(dbName)) {
				errMsg = "Die Datenbank '" + dbName + "' ist nicht vorhanden.";
				return null;
			}
			errMsg = null;
			return new DBConnection(dbName);
		}

		public static Result DetachDatabase(string connectionKey) {
			string path = Globals.ConnectionManager.GetPath(connectionKey);
			if (path == null) {
				return new Result(false, "Unbekannte Verbindung '" + connectionKey + "'.");
			}
			SqlConnection.ClearAllPools();
			return new Result(true, string.Empty);
		}

		public static Result DeleteDatabase(string connectionKey) {
			string path = Globals.ConnectionManager.GetPath(connectionKey);
			if (path == null) {
				return new Result(false, "Unbekannte Verbindung '" + connectionKey + "'.");
			}
			try {
				SqlConnection.ClearAllPools();
				ExecuteOnMaster("DROP DATABASE [" + DatabaseName(path) + "]");
				File.Delete(path);
				return new Result(true, string.Empty);
			}
			catch (Exception e) {
				return new Result(false, "Die Datenbank '" + path + "' kann nicht gelöscht werden: " + e.Message);
			}
		}

		internal static void ExecuteOnMaster(string sql) {
			using (SqlConnection conn = new SqlConnection(ConnectionString("master"))) {
				conn.Open();
				using (SqlCommand cmd = new SqlCommand(sql, conn)) {
					cmd.ExecuteNonQuery();
				}
			}
		}
	}

	/// <summary>
	/// Attaches the database file of a component in its data folder; on the first start it creates
	/// the database and runs the setup scripts that the setup file lists:
	///   &lt;dbmake&gt;&lt;script file="schema.sql"/&gt;
	///     &lt;text table="t" column="c" key="id" value="k" file="f"/&gt;...&lt;/dbmake&gt;
	/// Scripts are batches separated by lines holding only GO; a text step writes a file's text into
	/// one column of one row. File names are relative to the setup folder beside the program.
	/// </summary>
	public class DBFunctions {
		private readonly DBConnection _connection;

		public DBFunctions(ConfigDBNet cfg, string dbFileName, string setupXmlPath, string setupDir) {
			string dbPath = Path.Combine(cfg.CurrentActiveDataDir, dbFileName);
			if (!File.Exists(dbPath)) {
				CreateDatabase(dbPath, setupXmlPath);
			}
			_connection = new DBConnection(dbPath);
		}

		public DBConnection Connection { get { return _connection; } }

		public object GetResultScalar(string sql) {
			SqlConnection conn = _connection.Connection;
			bool wasOpen = conn.State == System.Data.ConnectionState.Open;
			if (!wasOpen) conn.Open();
			try {
				using (SqlCommand cmd = new SqlCommand(sql, conn)) {
					return cmd.ExecuteScalar();
				}
			}
			finally {
				if (!wasOpen) conn.Close();
			}
		}

		private static void CreateDatabase(string dbPath, string setupXmlPath) {
			string baseDir = AppDomain.CurrentDomain.BaseDirectory;
			string setupFile = Path.Combine(baseDir, setupXmlPath.Replace('\\', Path.DirectorySeparatorChar));
			string database = DBAccess.DatabaseName(dbPath);
			SqlConnection.ClearAllPools();
			DBAccess.ExecuteOnMaster("DROP DATABASE [" + database + "]");
			DBAccess.ExecuteOnMaster("CREATE DATABASE [" + database + "]");

			XmlDocument doc = new XmlDocument();
			doc.Load(setupFile);
			using (SqlConnection conn = new SqlConnection(DBAccess.ConnectionString(database))) {
				conn.Open();
				foreach (XmlElement step in doc.SelectNodes("/dbmake/*")) {
					string file = Path.Combine(Path.GetDirectoryName(setupFile), step.GetAttribute("file"));
					string text = File.ReadAllText(file, Encoding.UTF8);
					if (step.Name == "text") {
						// a long text from a file into one column of the row with the given key
						using (SqlCommand cmd = new SqlCommand("UPDATE " + step.GetAttribute("table") + " SET " + step.GetAttribute("column")
								+ " = @text WHERE " + step.GetAttribute("key") + " = @key", conn)) {
							cmd.Parameters.Add("@text", System.Data.SqlDbType.VarChar, -1).Value = text;
							cmd.Parameters.Add("@key", System.Data.SqlDbType.VarChar, 64).Value = step.GetAttribute("value");
							cmd.ExecuteNonQuery();
						}
						continue;
					}
					foreach (string batch in Regex.Split(text, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase)) {
						if (batch.Trim().Length == 0) continue;
						using (SqlCommand cmd = new SqlCommand(batch, conn)) {
							cmd.ExecuteNonQuery();
						}
					}
				}
			}
			Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
			File.WriteAllText(dbPath, database + Environment.NewLine);
		}
	}
}
