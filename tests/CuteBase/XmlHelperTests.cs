/*
 * Tests XmlHelper. Its value readers take an XPath navigator positioned on a record node plus a
 * child path, and its path builders take either a DOM element or a navigator.
 */
using System.Xml;
using System.Xml.XPath;
using Torderel.Privomex.Custom.CuteBase;
using Xunit;

namespace Tests.CuteBase {
	public class XmlHelperTests {
		[Fact]
		public void GetElemAndAttrValue_ReadTheRecordNode() {
			XPathNavigator rec = new XPathDocument(new System.IO.StringReader(
				"<rec id='7'><name> Meier </name><blank> </blank><sub><amount cur='EUR'>12.5</amount></sub></rec>"))
				.CreateNavigator().SelectSingleNode("/rec");
			// Element text comes back trimmed, so " Meier " reads as "Meier".
			Assert.Equal("Meier", XmlHelper.GetElemValue(rec, "name", ""));
			Assert.Equal("12.5", XmlHelper.GetElemValue(rec, "amount", "sub"));
			// An element holding only whitespace gives "<NULL>", while an element that is not
			// there at all gives an empty string.
			Assert.Equal("<NULL>", XmlHelper.GetElemValue(rec, "blank", ""));
			Assert.Equal("", XmlHelper.GetElemValue(rec, "missing", ""));
			Assert.Equal("7", XmlHelper.GetAttrValue(rec, "id", ""));
			Assert.Equal("", XmlHelper.GetAttrValue(rec, "id", "nosuch"));
			Assert.Equal("EUR", XmlHelper.GetAttrValue(rec, "cur", "sub/amount"));
			// "[" is not a valid XPath expression, and the Safe variant returns null for it.
			Assert.Null(XmlHelper.GetElemValueSafe(rec, "[", ""));
		}

		[Fact]
		public void GetAbsolutePath_CountsEarlierSiblingsOfTheSameName() {
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<a><b/><c/><b/></a>");
			XmlElement last = (XmlElement)doc.DocumentElement.LastChild;
			// The last b is the second b under a, because the c between them is not counted. With
			// false, the position indexes are left out.
			Assert.Equal("/a[1]/b[2]", XmlHelper.GetAbsolutePath(last, true));
			Assert.Equal("/a/b", XmlHelper.GetAbsolutePath(last, false));
			// The navigator form ends the path with a slash.
			Assert.Equal("/a[1]/b[2]/", XmlHelper.GetAbsolutePath(last.CreateNavigator()));
		}
	}
}
