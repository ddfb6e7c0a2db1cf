/*
 * The start's jobs on the program's database: a second instance is refused while the first runs,
 * and a start that finds another database version rebuilds the database and keeps the
 * configuration.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Torderel.Privomex.Custom.SapConv;
using Torderel.Privomex.Custom.SapConv.All;
using Torderel.Privomex.Custom.SapConv.Engine.Finance;
using Tests.Program;
using Xunit;

namespace Tests.Database
{
	[Collection(ProgramDatabase.Name)]
	public class StartTests
	{
		private readonly ProgramFixture _fixture;

		public StartTests(ProgramFixture fixture)
		{
			_fixture = fixture;
		}

		[Fact]
		public void SecondInstanceIsRefusedWithTheFirstUsersName()
		{
			string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
				"../../../../001_TorderelPrivomexCustomSapConv/bin/Debug/net48/SapTorderelCvByD.exe"));
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" console");
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.EnvironmentVariables["APPFW_HOME"] = _fixture.Home;
			using (Process p = Process.Start(psi))
			{
				bool refused = p.WaitForExit(60000);
				if (!refused)
					p.Kill();
				Assert.True(refused, "the second instance runs");
				Assert.Contains("Die Anwendung ist durch den Benutzer '" + Common.Nuko.UserName + "' gesperrt.", p.StandardOutput.ReadToEnd());
			}
			Assert.NotNull(Common.AppLock);
		}

		[Fact]
		public void StartWithAnotherDatabaseVersionRebuildsItAndKeepsTheConfiguration()
		{
			Common.MainEnv.SetDbProperty("_DATABASE_VERSION", "1.00");
			Common.MainEnv.SetDbProperty("t5Kept", "yes");
			new FinHelper(Common.MainEnv.dbVert, Common.MainEnv.log).LearnCompanyMapping(5150, 3, "UPG");
			Common.MainEnv.tracker.addAudit("t5 before the upgrade");

			// a new start of the program: the old environment, lock and templates are gone
			Common.MainEnv.dbVert.CloseConnectionSafe();
			Common.ReleaseAppLock();
			typeof(Common).GetField("_mainEnv", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			GlobalProperties.FibuTemplates.Clear();
			// a migration that fails before there is an environment goes on to the caller as it is
			string dump = Path.Combine(Common.AppDtvConfig.LogDir, "ConfigTblDump.xml");
			Directory.CreateDirectory(dump);
			try
			{
				Exception failed = Record.Exception(() => Common.StartUp());
				Assert.Contains("ConfigTblDump.xml", failed.Message);
			}
			finally
			{
				Directory.Delete(dump);
				Common.ReleaseAppLock();
			}
			TextWriter console = Console.Out;
			StringWriter messages = new StringWriter();
			MessageSwitch.UseConsole = true;
			Console.SetOut(messages);
			try
			{
				Common.StartUp();
			}
			finally
			{
				Console.SetOut(console);
				MessageSwitch.UseConsole = false;
			}

			Assert.Equal("", messages.ToString());
			Assert.Equal("2.00", Common.MainEnv.GetDbProperty("_DATABASE_VERSION"));
			Assert.Equal("yes", Common.MainEnv.GetDbProperty("t5Kept"));
			Assert.Equal("UPG", new FinHelper(Common.MainEnv.dbVert, Common.MainEnv.log).GetSapKeys(5150, 3));
			Assert.Equal(0, (int)Common.MainEnv.dbVert.GetStmtScalar("select count(*) from u_sdl_protokoll where hinweise = 't5 before the upgrade'"));
			Assert.Equal(2, GlobalProperties.FibuTemplates.Count);
		}
	}
}
