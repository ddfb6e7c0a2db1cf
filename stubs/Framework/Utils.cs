/*
 * Stand-in for the maker's utility library: operation results, the component configuration
 * (folders under one root folder on this machine), folder creation, file logging, the usage
 * rights control and the start-up globals. Only the members that the program calls.
 *
 * Settings: APPFW_HOME names the root folder (default: ~/.appframework). Each component gets
 * <root>/<component id>/Daten, /Konfig and /Log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Torderel.Framework.Security;

namespace De.Torderel.CPWS.Framework.Utils {
	public class Result {
		public Result(bool opSucceeded, string errMsg) {
			OpSucceeded = opSucceeded;
			ErrMsg = errMsg;
		}

		public bool OpSucceeded { get; set; }
		public string ErrMsg { get; set; }
	}

	public class XLSException : Exception {
		public XLSException(string message) : base(message) {
		}
	}

	/// <summary>
	/// Identifies a component: its id, the category of its data and the version of its registration.
	/// </summary>
	public class ConfigDBCompSpec {
		public const string PRIVOMEX_COMPONENT_ID = "P0000028";

		public ConfigDBCompSpec(string componentId, string dataCategory, string registryVersion) {
			ComponentId = componentId;
			DataCategory = dataCategory;
			RegistryVersion = registryVersion;
		}

		public string ComponentId { get; private set; }
		public string DataCategory { get; private set; }
		public string RegistryVersion { get; private set; }

		/// <summary>
		/// the specification of the host environment's own component
		/// </summary>
		public static ConfigDBCompSpec GetPRIVOMEXSpec() {
			return new ConfigDBCompSpec(PRIVOMEX_COMPONENT_ID, "Data", "1.0");
		}
	}

	/// <summary>
	/// The folders and names of a component, read from the configuration root.
	/// </summary>
	public class ConfigDBNet {
		private readonly ConfigDBCompSpec _spec;

		public ConfigDBNet(ConfigDBCompSpec spec) {
			_spec = spec;
			string componentDir = Path.Combine(RootDir, spec.ComponentId);
			CurrentActiveDataDir = Path.Combine(componentDir, "Daten");
			KonfigDir = Path.Combine(componentDir, "Konfig");
			LogDir = Path.Combine(componentDir, "Log");
			Assembly entry = Assembly.GetEntryAssembly();
			ProgName = entry != null ? entry.GetName().Name : spec.ComponentId;
			Version = entry != null ? entry.GetName().Version.ToString() : spec.RegistryVersion;
		}

		public static string RootDir {
			get {
				string root = Environment.GetEnvironmentVariable("APPFW_HOME");
				if (String.IsNullOrEmpty(root)) {
					root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".appframework");
				}
				return root;
			}
		}

		public string ComponentId { get { return _spec.ComponentId; } }
		public string CurrentActiveDataDir { get; private set; }
		public string KonfigDir { get; private set; }
		public string LogDir { get; private set; }
		public string ProgName { get; private set; }
		public string Version { get; private set; }
	}

	public static class FileIO {
		public static Result EnsureDirectoryExists(string path) {
			try {
				Directory.CreateDirectory(path);
				return new Result(true, string.Empty);
			}
			catch (Exception e) {
				return new Result(false, "Das Verzeichnis '" + path + "' kann nicht angelegt werden: " + e.Message);
			}
		}
	}

	/// <summary>
	/// Lower values are more severe; a logger writes what is at or above its level's severity.
	/// </summary>
	public enum LogLevelEnum {
		FAULT = 0,
		ERROR = 1,
		Info = 2,
		DEBUG = 3
	}

	/// <summary>
	/// Writes log lines into files &lt;base&gt;_&lt;yyyyMMdd_HHmm&gt;.log in a folder; a new file is
	/// begun each interval, and files older than the kept days are removed when logging is set up.
	/// </summary>
	public static class LoggingService {
		private static readonly object _sync = new object();
		private static readonly List<FileLogger> _loggers = new List<FileLogger>();

		private class FileLogger {
			public string Dir;
			public string FileNameBase;
			public LogLevelEnum Level;
			public TimeSpan Interval;

			public string CurrentFile(DateTime now) {
				long ticks = Interval.Ticks > 0 ? now.Ticks - now.Ticks % Interval.Ticks : now.Date.Ticks;
				return Path.Combine(Dir, FileNameBase + "_" + new DateTime(ticks).ToString("yyyyMMdd_HHmm") + ".log");
			}
		}

		public static void RemoveAllLoggers() {
			lock (_sync) {
				_loggers.Clear();
			}
		}

		public static Result SetupFileLogging(string logDir, string fileNameBase, LogLevelEnum level, TimeSpan interval, int keepDays) {
			try {
				Directory.CreateDirectory(logDir);
				foreach (string old in Directory.GetFiles(logDir, fileNameBase + "_*.log")) {
					if (File.GetLastWriteTime(old) < DateTime.Now.AddDays(-keepDays)) {
						File.Delete(old);
					}
				}
				FileLogger logger = new FileLogger { Dir = logDir, FileNameBase = fileNameBase, Level = level, Interval = interval };
				lock (_sync) {
					_loggers.Add(logger);
				}
				Log(LogLevelEnum.Info, "Protokoll eingerichtet: " + logger.CurrentFile(DateTime.Now));
				return new Result(true, string.Empty);
			}
			catch (Exception e) {
				return new Result(false, "Die Protokollierung in '" + logDir + "' kann nicht eingerichtet werden: " + e.Message);
			}
		}

		public static void Log(LogLevelEnum level, string message) {
			DateTime now = DateTime.Now;
			lock (_sync) {
				foreach (FileLogger logger in _loggers) {
					if (level <= logger.Level) {
						File.AppendAllText(logger.CurrentFile(now), now.ToString("yyyy-MM-dd HH:mm:ss") + " " + level + " " + message + Environment.NewLine);
					}
				}
			}
		}
	}

	/// <summary>
	/// Usage rights control. Grants what the rights file refuses not: the file 'rights.txt' in the
	/// configuration folder of the program's component holds lines
	///   refuse &lt;component id&gt;                          (the program may not run)
	///   refuse &lt;component id&gt; &lt;object id&gt; &lt;bnr&gt; &lt;mnr&gt;  (the Berater/Mandant is refused)
	/// where '*' matches any value; '#' starts a comment. Signing on makes the machine's user the
	/// thread's principal.
	/// </summary>
	public class NuKo {
		public const string RIGHTS_FILE = "rights.txt";
		private readonly List<string[]> _refusals = new List<string[]>();

		public NuKo(ConfigDBNet cfg, List<AuthorizationEntryScope> scopes) {
			ReadRights(cfg);
			System.Threading.Thread.CurrentPrincipal = new System.Security.Principal.GenericPrincipal(
				new System.Security.Principal.GenericIdentity(UserName), new string[0]);
		}

		/// <summary>
		/// adds the refusals of another component's configuration
		/// </summary>
		public void ExtendNuKoPrincipal(ConfigDBNet cfg, List<AuthorizationEntryScope> scopes) {
			ReadRights(cfg);
		}

		private void ReadRights(ConfigDBNet cfg) {
			string file = Path.Combine(cfg.KonfigDir, RIGHTS_FILE);
			if (!File.Exists(file)) return;
			foreach (string line in File.ReadAllLines(file)) {
				string text = line.Split('#')[0].Trim();
				string[] parts = text.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length >= 2 && parts[0].Equals("refuse", StringComparison.OrdinalIgnoreCase)) {
					string[] refusal = new string[parts.Length - 1];
					Array.Copy(parts, 1, refusal, 0, refusal.Length);
					_refusals.Add(refusal);
				}
			}
		}

		private bool IsRefused(params string[] values) {
			foreach (string[] refusal in _refusals) {
				if (refusal.Length != values.Length) continue;
				bool match = true;
				for (int i = 0; i < values.Length && match; i++) {
					match = refusal[i] == "*" || refusal[i].Equals(values[i], StringComparison.OrdinalIgnoreCase);
				}
				if (match) return true;
			}
			return false;
		}

		public bool CheckProg(string componentId) {
			return !IsRefused(componentId);
		}

		public bool CheckOB(int bnr, int mnr, string componentId, string obId) {
			return !IsRefused(componentId, obId, bnr.ToString(), mnr.ToString());
		}

		public string UserName {
			get { return Environment.UserName; }
		}
	}

	public static class Globals {
		private static readonly ConnectionManager _connectionManager = new ConnectionManager();

		/// <summary>
		/// start-up without the host's central component manager: nothing to register here
		/// </summary>
		public static void InitWithoutCCManager(global::Torderel.Framework.WorkItemModel.WorkItem rootWorkItem) {
		}

		public static ConnectionManager ConnectionManager {
			get { return _connectionManager; }
		}
	}
}
