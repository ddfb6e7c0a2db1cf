/*
 * Reads values out of XML record nodes and builds position paths for elements. GetElemValue and
 * GetAttrValue are what readSegment uses; they return empty for a missing node, and the Safe
 * variants turn any exception into null. Attribute lookups use the static Namespace, which is
 * shared by every caller in the process.
 */
using System;
using System.Xml.XPath;
using System.Text;
using System.Xml;

namespace Torderel.Privomex.Custom.CuteBase {

	/// <summary>
	/// Assemblage von technischen XML- und XPath-Hilfsfunktionen zum Einlesen von Datensätzen
	/// </summary>
	public class XmlHelper {
		private static string _ns = "";

		public static string Namespace {
			get { return _ns; }
			set { _ns = value; }
		}

		/// <summary>
		/// holt den Wert des Kindelements ermittelt durch Basis und relativem Pfad
		/// </summary>
		/// <param name="navigator"></param>
		/// <param name="srcNode"></param>
		/// <param name="relPath"></param>
		/// <returns></returns>
		public static string GetElemValue(XPathNavigator navigator, string srcNode, string relPath) {
			// An empty relPath means the navigator's own node.
			if (String.IsNullOrEmpty(relPath)) relPath = ".";
			string xPath = StringUtil.EnsureSuffix(relPath, "/") + srcNode;
			string exceptionmsg = "Kindelement '" + xPath + "' nicht gefunden in '" + navigator.Name + "'";		
			XPathNavigator xp = navigator.SelectSingleNode(xPath);
			// A missing element gives "" while a present but blank one gives "<NULL>", so callers
			// can tell the two cases apart.
			if (xp == null)
				return ""; 
			string val = (xp.Value).Trim();
			if (val.Length == 0) val = "<NULL>";
			return val;
		}
		/// <summary>
		/// holt den Wert des Attributes auf dem angegebenen Element.
		/// </summary>
		/// <param name="navigator"></param>
		/// <param name="srcNode"></param>
		/// <param name="relPath"></param>
		/// <returns></returns>
		public static string GetAttrValue(XPathNavigator navigator, string srcNode, string relPath) {
			string exceptionmsg = "Element '" + relPath + "' nicht gefunden für Attribut '" + srcNode + "' in '" + navigator.Name + "'";
			// With a relPath the attribute is read from the element it locates, else from the
			// navigator's own node; a missing element gives "".
			XPathNavigator xp = navigator;
			if (relPath.Length > 0) {
				xp = navigator.SelectSingleNode(relPath);
				if (xp == null) {
					return "";
				}
			}
			// GetAttribute returns an empty string when the attribute is absent.
			return xp.GetAttribute(srcNode, _ns);

		}

		public static string GetElemValueSafe(XPathNavigator navigator, string srcNode, string relPath) {
			try {
				return GetElemValue(navigator, srcNode, relPath);
			} catch (Exception) { }
			return null;
		}

		public static string GetAttrValueSafe(XPathNavigator navigator, string srcNode, string relPath) {
			try {
				return GetAttrValue(navigator, srcNode, relPath);
			} catch (Exception) { }
			return null;
		}

		/// <summary>
		/// Holt den vollständigen Pfad auf dem uebergebenen Element.
		/// </summary>
		/// <param name="xel">ein XML-Element aus einem DOM-Baum. 
		/// Das Element muss einen XmlDocument referenzieren, der den gesamten Baum enthält.</param>
		/// <param name="unique">ob die Indexe zu den Elementen eindeutig eingetragen werden sollen</param>
		/// <returns>Pfad wie XPath es benutzen würde.</returns>
		public static string GetAbsolutePath(XmlElement xel, bool unique) {
			// Walks up from the element, prefixing each name. Example: in <a><b/><c/><b/></a>, the
			// last b with unique gives "/a[1]/b[2]".
			System.Text.StringBuilder sb = new StringBuilder();
			if (xel == null)
				return "";
			XmlElement el = xel; // current
			string ret;
			while (el != null) {
				string elementName = el.Name;
				XmlNode sibling = el;
				int index = 1;
				// Counts earlier siblings of the same name; el ends on the first earlier sibling
				// element, whose parent is the same one.
				while (sibling != null) {
					sibling = sibling.PreviousSibling;
					if (sibling == null)
						break;
					if (sibling is XmlElement) {
						el = (XmlElement)sibling;
						if (sibling.Name.Equals(elementName))
							index++;
					}
				}
				if (unique) {
					elementName = elementName + "[" + index + "]";
				}
				sb.Insert(0, "/");
				sb.Insert(0, elementName);
				sibling = el.ParentNode;
				el = null;
				// The walk stops at the document element, whose parent is the XmlDocument rather
				// than an element.
				if (sibling is XmlElement) {
					el = (XmlElement)sibling;
				}
			}
			sb.Insert(0, "/");
			ret = sb.ToString();
			// Drops the trailing slash, so the document element alone gives "/a".
			if (ret.EndsWith("/")) return ret.Substring(0, ret.Length - 1);
			return ret;
		}

		public static string GetAbsolutePath(XPathNavigator current) {
			StringBuilder sb = new StringBuilder();
			if (current == null) {
				return "<null>";
			}

			// Works on a clone so the caller's navigator keeps its position.
			XPathNavigator nav = current.Clone();
			while (true) {
				string elementName = nav.Name;
				int index = 1;

				while (nav.MoveToPrevious()) {
					if (nav.Name.Equals(elementName)) index++;
				}

				// Stops at the root node, so its empty name is never added; every step is always
				// indexed.
				if (!nav.MoveToParent()) break;
				sb.Insert(0, "/");
				elementName = elementName + "[" + index + "]";
				sb.Insert(0, elementName);
			}
			// Unlike the element overload this keeps a trailing slash, e.g. the document element a
			// gives "/a[1]/".
			sb.Insert(0, "/");
			return sb.ToString();
		}
	}
}
