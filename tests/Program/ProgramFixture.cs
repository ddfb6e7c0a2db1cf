/*
 * Starts the program's environment once for the tests that need its database, as Program does
 * before it opens the main window: a configuration root of its own, a new database created from
 * DbSetup by the start, the settings read. The database is deleted afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using De.Torderel.CPWS.Framework.Utils;
using Torderel.Privomex.Custom.SapConv;
using Xunit;

namespace Tests.Program
{
	public class ProgramFixture : IDisposable
	{
		public readonly string Home = Path.Combine(Path.GetTempPath(), "sapconv-tests-" + Process.GetCurrentProcess().Id);

		public ProgramFixture()
		{
			Environment.SetEnvironmentVariable("APPFW_HOME", Home);
			Common.StartUp();
		}

		public void Dispose()
		{
			Common.ReleaseAppLock();
			Common.MainEnv.dbVert.CloseConnectionSafe();
			DBAccess.DeleteDatabase(Globals.ConnectionManager.AddNewGenerateKey(Common.MainParam.ConverterDbFileName, "D_A_TESTS"));
			LoggingService.RemoveAllLoggers();
			Environment.SetEnvironmentVariable("APPFW_HOME", null);
			Directory.Delete(Home, true);
		}
	}

	[CollectionDefinition(Name, DisableParallelization = true)]
	public class ProgramDatabase : ICollectionFixture<ProgramFixture>
	{
		public const string Name = "Program database";
	}
}
