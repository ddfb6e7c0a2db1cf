using System.Collections.Generic;
using Torderel.Privomex.Custom.CuteBase;
using Xunit;

namespace Tests.CuteBase {
	public class CsvParserTests {
		[Fact]
		public void SplitLine_CutsAtEachSeparatorKeepingEmptyColumns() {
			Assert.Equal(new List<string> { "", "4711", "", "Miete Mai" }, new CsvParser().SplitLine(";4711;;Miete Mai"));
			Assert.Equal(new List<string> { "4711", "" }, new CsvParser().SplitLine("4711;"));
		}

		[Fact]
		public void Quotes_HideSeparatorsAndEndTheColumn() {
			CsvParser p = new CsvParser();
			// both quote characters, text after the closing quote dropped, an open quote runs to the end
			Assert.Equal(new List<string> { "a;b", "c", "d", "e;f" }, p.SplitLine("\"a;b\";'c';\"d\"x;\"e;f"));
			// an apostrophe inside a value, bare or within double quotes, is text
			Assert.Equal(new List<string> { "Miete O'Neil", "x", "O'Neil", "y" }, p.SplitLine("Miete O'Neil;x;\"O'Neil\";y"));
		}
	}
}
