/*
 * Checks the log writers: entries are written into a file whose name carries today's date, they
 * are filtered by minimum severity, and dated files older than ninety days are removed when a
 * writer is created.
 */
using System;
using System.IO;
using Torderel.Privomex.Custom.CuteBase;
using Xunit;

namespace Tests.CuteBase {
	public class LogTests : IDisposable {
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "cutebase-log-" + Guid.NewGuid().ToString("N"));

		public LogTests() {
			Directory.CreateDirectory(_dir);
		}

		public void Dispose() {
			Directory.Delete(_dir, true);
		}

		private string Today(string name) {
			// The writer inserts today's date as yyyyMMdd before the extension, so "job.txt" is
			// written as job plus that date plus ".txt".
			return Path.Combine(_dir, name + DateTime.Now.ToString("yyyyMMdd") + ".txt");
		}

		[Fact]
		public void StaticLog_WritesFormattedEntryWithCausesToDatedFile() {
			LogWriter writer = new LogWriter(Path.Combine(_dir, "job.txt"));
			Log.instance.AddListener(writer);
			try {
				Exception ex = new Exception("outer", new InvalidOperationException("inner cause"));
				// "{0}" has no argument and appears literally in the entry; the inner exception
				// follows under "Ursache:".
				Log.Error("Import", "Run", ex, "failed {0}");
			} finally {
				// Log.instance is shared by all tests, so the listener is removed even if logging
				// throws.
				Log.instance.RemoveListener(writer);
			}
			string text = File.ReadAllText(Today("job"));
			Assert.Contains("\tERROR\t'Import'.Run: failed {0}\r\n", text);
			Assert.Contains("Ursache:", text);
			Assert.Contains("inner cause", text);
		}

		[Fact]
		public void MinSeverity_DropsEntriesBelowIt() {
			LogBase log = new LogBase();
			log.MinSeverity = Severity.WARNING;
			log.AddListener(new LogWriter(Path.Combine(_dir, "app.txt")));
			// An entry below WARNING is dropped, returns an empty string and reaches no file.
			Assert.Equal("", log.Info("not wanted"));
			log.Warning(this, "Check", "kept");
			string text = File.ReadAllText(Today("app"));
			Assert.DoesNotContain("not wanted", text);
			// The source object appears by its class name in quotes, followed by the method name.
			Assert.Contains("\tWARNING\t'LogTests'.Check: kept", text);
		}

		[Fact]
		public void LogWriter_DeletesOnlyDatedFilesOlderThan90Days() {
			string old = Path.Combine(_dir, "job" + DateTime.Now.AddDays(-91).ToString("yyyyMMdd") + ".txt");
			string recent = Path.Combine(_dir, "job" + DateTime.Now.AddDays(-89).ToString("yyyyMMdd") + ".txt");
			string undated = Path.Combine(_dir, "job.txt");
			foreach (string f in new string[] { old, recent, undated }) {
				File.WriteAllText(f, "x");
			}
			// Creating a writer is what removes the old files: a file dated 91 days back goes, one
			// dated 89 days back and the undated name stay.
			new LogWriter(undated);
			// a writer into a folder not made yet has no old files to delete
			new LogWriter(Path.Combine(_dir, "neu", "job.txt"));
			Assert.False(File.Exists(old));
			Assert.True(File.Exists(recent));
			Assert.True(File.Exists(undated));
		}
	}
}
