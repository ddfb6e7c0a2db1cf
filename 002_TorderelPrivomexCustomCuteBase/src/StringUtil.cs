/*
 * String helpers shared by the library and the program: cutting to a length, the "1"/"0" form of
 * booleans used in the settings table, date parsing for the import formats, character-set tests
 * and suffixes.
 */
using System;
using System.Globalization;

namespace Torderel.Privomex.Custom.CuteBase {
	public static class StringUtil {
		/// <summary>
		/// cuts s to at most maxLength characters; null stays null
		/// </summary>
		public static string LimitTo(string s, int maxLength) {
			if (s == null || s.Length <= maxLength) return s;
			return s.Substring(0, maxLength);
		}

		/// <summary>
		/// "1", "true", "yes" and "ja" (any case) are true; everything else is false
		/// </summary>
		public static bool StrToBool(string s) {
			if (s == null) return false;
			switch (s.Trim().ToLowerInvariant()) {
				case "1": case "true": case "yes": case "ja":
					return true;
				default:
					return false;
			}
		}

		public static string BoolToStr(bool b) {
			return b ? "1" : "0";
		}

		public static bool TryParseDateDdMmYyyy(string s, out DateTime dt) {
			return DateTime.TryParseExact(s == null ? null : s.Trim(),
				new string[] { "dd.MM.yyyy", "d.M.yyyy", "ddMMyyyy", "dd.MM.yyyy HH:mm:ss", "dd/MM/yyyy", "dd-MM-yyyy" },
				CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
		}

		public static bool TryParseDateYyyyMmDd(string s, out DateTime dt) {
			return DateTime.TryParseExact(s == null ? null : s.Trim(),
				new string[] { "yyyy-MM-dd", "yyyyMMdd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss", "yyyy/MM/dd" },
				CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
		}

		public static bool IsCharInString(char c, string chars) {
			return chars != null && chars.IndexOf(c) >= 0;
		}

		/// <summary>
		/// s with suffix appended unless it already ends with it
		/// </summary>
		public static string EnsureSuffix(string s, string suffix) {
			if (s == null) return suffix;
			return s.EndsWith(suffix) ? s : s + suffix;
		}
	}
}
