/*
 * Start-up helpers of part 001's Common that need no database: the version split, the single-user
 * lock, the refusal by the usage rights file and MessageSwitch's console mode. Each test gets its
 * own configuration root (APPFW_HOME); tests touching Common's statics share one collection that
 * runs alone.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using De.Torderel.CPWS.Framework.Utils;
using Torderel.Custom.Privomex.CPWS_SapTorderelKonverter.All;
using Torderel.Privomex.Custom.SapConv;
using Torderel.Privomex.Custom.SapConv.All;
using Xunit;

namespace Tests.Program
{
	/// <summary>
	/// Test classes marked with this collection run one at a time and never beside another test,
	/// because they change process-wide statics such as Common's lock and configuration,
	/// Thread.CurrentPrincipal and the settings store.
	/// </summary>
	[CollectionDefinition(Name, DisableParallelization = true)]
	public class ProgramStatics
	{
		/// <summary>
		/// Both the collection definition above and every [Collection] attribute that joins it use
		/// this constant, so the names cannot drift apart.
		/// </summary>
		public const string Name = "Program statics";
	}

	[Collection(ProgramStatics.Name)]
	public class CommonTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own configuration root
		/// under the temp folder. The directory is not created here; Dispose deletes it only if the
		/// test made it.
		/// </summary>
		private readonly string _home = Path.Combine(Path.GetTempPath(), "CommonTests_" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Kept so that Dispose can restore the principal that SignOn replaces.
		/// </summary>
		private readonly IPrincipal _principal = Thread.CurrentPrincipal;

		public CommonTests()
		{
			// Set before any Common call in the test, so every path Common derives lies under this
			// test's own root.
			Environment.SetEnvironmentVariable("APPFW_HOME", _home);
		}

		public void Dispose()
		{
			// A test that fails midway can leave the lock held; releasing it here keeps the next
			// test from being refused.
			if (Common.AppLock != null)
				Common.ReleaseAppLock();
			Thread.CurrentPrincipal = _principal;
			LoggingService.RemoveAllLoggers();
			Environment.SetEnvironmentVariable("APPFW_HOME", null);
			if (Directory.Exists(_home))
				Directory.Delete(_home, true);
		}

		/// <summary>
		/// Invokes a non-public static parameterless method of Common by name. It unwraps
		/// TargetInvocationException so that Assert.Throws sees the method's own exception type,
		/// such as SecurityException.
		/// </summary>
		private static void CallPrivate(string method)
		{
			try
			{
				typeof(Common).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		/// <summary>
		/// SetAppLock takes the user's name from this principal, as the test below shows when it
		/// expects "alice" back. The roles are left null.
		/// </summary>
		private static void SignOn(string name)
		{
			Thread.CurrentPrincipal = new GenericPrincipal(new GenericIdentity(name), null);
		}

		/// <summary>
		/// The cases show the split: "16.5" gives 16 and 5, an empty part before the dot gives a
		/// major of 0, and parts that are not numbers give 0.
		/// </summary>
		[Theory]
		[InlineData("16.5", 16, 5)]
		[InlineData("14.25", 14, 25)]
		[InlineData(".25", 0, 25)]
		[InlineData("x.y", 0, 0)]
		public void VersionToMajorMinorSplitsAtFirstDot(string version, int major, int minor)
		{
			int imajor, iminor;
			Common.VersionToMajorMinor(version, out imajor, out iminor);
			Assert.Equal(major, imajor);
			Assert.Equal(minor, iminor);
		}

		[Fact]
		public void AppLockRefusesSecondHolderWithFirstUsersNameUntilReleased()
		{
			// The configuration has to exist before AppDtvConfig can supply the data directory
			// that holds the lock files.
			CallPrivate("EnsureConfiguration");
			string dataDir = Common.AppDtvConfig.CurrentActiveDataDir;
			SignOn("alice");
			// A null result means the lock was taken.
			Assert.Null(Common.SetAppLock());

			// While the lock is held, a second call returns the holder's name instead of null.
			Assert.Equal("alice", Common.SetAppLock());
			SecurityException refused = Assert.Throws<SecurityException>(() => CallPrivate("EnsureSingleUser"));
			Assert.Equal(24513, refused.ErrorCode);
			Assert.Contains("'alice'", refused.Message);

			// Releasing the lock clears Common.AppLock and deletes appLock.dat, so another user
			// can take it. The first line of userName.txt then names the new holder.
			Common.ReleaseAppLock();
			Assert.Null(Common.AppLock);
			Assert.False(File.Exists(dataDir + @"\appLock.dat"));
			SignOn("bob");
			Assert.Null(Common.SetAppLock());
			Assert.Equal("bob", File.ReadAllLines(dataDir + @"\userName.txt")[0]);
		}

		[Theory]
		[InlineData("P0000134")]
		[InlineData("P0000028")]
		public void StartUpStopsBeforeLoggingAndDatabaseWhenRightsFileRefusesProgram(string componentId)
		{
			// The rights file is looked up under <root>/<component id>/Konfig. Both ids are
			// refused in the same way.
			string konfigDir = Path.Combine(_home, componentId, "Konfig");
			Directory.CreateDirectory(konfigDir);
			File.WriteAllText(Path.Combine(konfigDir, NuKo.RIGHTS_FILE), "refuse " + componentId + "\n");

			SecurityException e = Assert.Throws<SecurityException>(() => Common.StartUp());

			Assert.Equal("Programm gesperrt!", e.Message);
			// A refusal by the rights file carries error code 0, while a refusal by the lock
			// carries 24513.
			Assert.Equal(0, e.ErrorCode);
			Assert.Null(Common.AppLock);
			// Directory.GetFiles throws when a directory is missing, so these checks also show
			// that the log and data directories exist but are still empty.
			Assert.Empty(Directory.GetFiles(Common.AppDtvConfig.LogDir));
			Assert.Empty(Directory.GetFiles(Common.AppDtvConfig.CurrentActiveDataDir));
		}

		[Fact]
		public void MessageSwitchInConsoleModeWritesOnlyTheTextAndReturnsNone()
		{
			// Console.Out and UseConsole are process-wide, so both are restored in finally even
			// when the assertion fails.
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			MessageSwitch.UseConsole = true;
			try
			{
				Assert.Equal(DialogResult.None, MessageSwitch.Show("Text", "Caption", MessageBoxButtons.YesNo, MessageBoxIcon.Question));
			}
			finally
			{
				MessageSwitch.UseConsole = false;
				Console.SetOut(console);
			}
			// Only the message text and a newline are written. The caption, buttons and icon
			// produce no output.
			Assert.Equal("Text" + Environment.NewLine, output.ToString());
		}
	}
}
