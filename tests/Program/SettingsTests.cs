/*
 * The settings store of part 001 (PropertyDictionary, read through GlobalProperties): defaults that
 * getters store, typed parsing and the tab-separated settings file. The store is one static
 * dictionary, so each test starts from an empty store and runs in the collection of Common's
 * statics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Torderel.Privomex.Custom.SapConv.All;
using Xunit;

namespace Tests.Program
{
	[Collection(ProgramStatics.Name)]
	public class SettingsTests : IDisposable
	{
		/// <summary>
		/// GetTempFileName creates an empty file, which Dispose deletes.
		/// </summary>
		private readonly string _file = Path.GetTempFileName();
		/// <summary>
		/// Every GlobalProperties instance reads and writes the same static store.
		/// </summary>
		private readonly GlobalProperties _g = new GlobalProperties();

		/// <summary>
		/// The store is cleared before and after each test, so getters always start from their
		/// defaults.
		/// </summary>
		public SettingsTests() { Store.Clear(); }

		public void Dispose()
		{
			Store.Clear();
			File.Delete(_file);
		}

		/// <summary>
		/// Reads the private static dictionary _env of PropertyDictionary, so tests can count and
		/// clear the stored keys.
		/// </summary>
		private static Dictionary<string, string> Store
		{
			get { return (Dictionary<string, string>)typeof(PropertyDictionary).GetField("_env", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
		}

		[Fact]
		public void GettersGiveDefaultsThatTheSettingsFileThenSaves()
		{
			// Each getter stores its default on first read. The file below lists the keys in the
			// order they were read, after two comment lines, and writes each value as stored text,
			// "true" for one default and "False" for another.
			Assert.True(_g.appShowSettings);
			Assert.False(_g.appShowMaintenance);
			Assert.Equal(2, _g.fibuExcelCompleteAction);
			Assert.Equal("10", _g.fibuSapCommitCode);
			// An empty default is written as the key followed by a tab and nothing after it.
			Assert.Equal("", _g.lruFibuBnr);

			PropertyDictionary.WriteSettingsFile(_file);

			Assert.Equal(new[] { "; Application Settings", ";", "appShowSettings\ttrue", "appShowMaintenance\tFalse",
				"fibuExcelCompleteAction\t2", "fibuSapCommitCode\t10", "lruFibuBnr\t" }, File.ReadAllLines(_file));
		}

		[Fact]
		public void SettingsFileRoundTripRestoresSetValues()
		{
			_g.appAllowDbEdit = true;
			_g.fibuExcelCompleteAction = 0;
			// A null value is read back as an empty string.
			_g.fibuSplitAccount = null;
			// The tab inside this value survives, which shows that reading splits a line at its
			// first tab only.
			_g.fibuHeadNotePattern = "Beleg\t{0}";
			PropertyDictionary.WriteSettingsFile(_file);
			Store.Clear();

			GlobalProperties.ReadSettingsFile(_file);

			// Only the four values set above reach the file. The count is checked before the
			// getters below store any further defaults.
			Assert.Equal(4, Store.Count);
			Assert.True(_g.appAllowDbEdit);
			Assert.Equal(0, _g.fibuExcelCompleteAction);
			Assert.Equal("", _g.fibuSplitAccount);
			Assert.Equal("Beleg\t{0}", _g.fibuHeadNotePattern);
		}

		[Fact]
		public void ReadSettingsFileMergesSkipsCommentsAndTypedGettersParse()
		{
			// A value set before ReadSettingsFile and not named in the file is kept, so reading
			// merges into the store rather than replacing it.
			_g.fibuAccountPrefix = "kept";
			// The commented line with leading spaces is skipped, so fibuSapCommitCode keeps its
			// default "10". The line without a tab is skipped as well. " TRUE " is trimmed and
			// read as true. "yes" reads as false and "abc" as 0. "custom" is stored with an empty
			// value.
			File.WriteAllLines(_file, new[] { "  ;fibuSapCommitCode\t99", "no tab here", "fibuSwitchSign\tfalse",
				"appShowMaintenance\t TRUE ", "fibuVoraussBeitragSchuld\tyes", "fibuExcelCompleteAction\tabc", "custom\t" });

			PropertyDictionary.ReadSettingsFile(_file);
			// A missing file throws nothing and changes nothing.
			PropertyDictionary.ReadSettingsFile(_file + ".missing");

			Assert.Equal("kept", _g.fibuAccountPrefix);
			Assert.Equal("10", _g.fibuSapCommitCode);
			Assert.DoesNotContain(Store.Keys, k => k.StartsWith(";") || k.StartsWith("  ;") || k.StartsWith("no tab"));
			Assert.False(_g.fibuSwitchSign);
			Assert.True(_g.appShowMaintenance);
			Assert.False(_g.fibuVoraussBeitragSchuld);
			Assert.Equal(0, _g.fibuExcelCompleteAction);
			Assert.Equal("", PropertyDictionary.GetEnv("custom", "default"));
		}
	}
}
