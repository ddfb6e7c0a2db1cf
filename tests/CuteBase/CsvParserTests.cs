using Torderel.Privomex.Custom.CuteBase;
using Xunit;

namespace Tests.CuteBase {
	public class CsvParserTests {
		[Fact]
		public void Dummy() {
			Assert.Equal("ab", StringUtil.LimitTo("abc", 2));
		}
	}
}
