using Torderel.Privomex.Custom.SapConv;
using Xunit;

namespace Tests.Program
{
	[Collection(ProgramDatabase.Name)]
	public class DatabaseStartTests
	{
		[Fact]
		public void StartCreatesTheDatabaseWithItsVersion()
		{
			Assert.Equal("2.00", Common.MainEnv.dbVert.GetStmtScalar("select prop_value from u_sdl_property where prop_name='_DATABASE_VERSION'"));
		}
	}
}
