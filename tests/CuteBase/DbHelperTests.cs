/*
 * Checks the SQL literal builders and the null substitution helpers of DbHelper, including their
 * behaviour under a German culture and on empty input.
 */
using System;
using System.Globalization;
using System.Threading;
using Torderel.Privomex.Custom.CuteBase;
using Xunit;

namespace Tests.CuteBase {
	public class DbHelperTests {
		[Fact]
		public void SqlLiterals_QuoteTextAndIgnoreCultureAndTime() {
			CultureInfo before = Thread.CurrentThread.CurrentCulture;
			// Under de-DE a culture-bound format would write a decimal comma and day-first dates,
			// and the finally restores the culture.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try {
				DateTime d = new DateTime(2024, 3, 5, 17, 45, 0);
				Assert.Equal("'it''s'", DbHelper.GetStrSql("it's"));
				// The decimal keeps a point despite de-DE, and the time of day is dropped from
				// both date literals.
				Assert.Equal("1234.5", DbHelper.GetDecimalSql(1234.5m));
				Assert.Equal("'20240305'", DbHelper.GetDateSql(d));
				Assert.Equal("#03/05/2024#", DbHelper.GetDateSqlAdo(d));
			} finally {
				Thread.CurrentThread.CurrentCulture = before;
			}
		}

		[Fact]
		public void EmptyValues_BecomeNullOrYear1901() {
			Assert.Equal("null", DbHelper.GetStrSql(null));
			Assert.Equal("null", DbHelper.GetStrSql(""));
			// DateTime.MinValue is written as the first of January 1901, not year one.
			Assert.Equal("'19010101'", DbHelper.GetDateSql(DateTime.MinValue));
			Assert.Equal("#01/01/1901#", DbHelper.GetDateSqlAdo(DateTime.MinValue));
		}

		[Fact]
		public void NullHelpers_SubstituteDbNullAndConvertOtherValues() {
			Assert.Equal("varchar", DbHelper.Nz(DBNull.Value, "varchar"));
			// Null, unlike DBNull, gives an empty string instead of the default.
			Assert.Equal("", DbHelper.Nz(null, "varchar"));
			Assert.Equal("5", DbHelper.Nz(5, "varchar"));
			Assert.Equal(-1m, DbHelper.Nd(DBNull.Value, -1m));
			Assert.Equal(5m, DbHelper.Nd(5, -1m));
			// Text that is not a number falls back to the default.
			Assert.Equal(-1m, DbHelper.Nd("abc", -1m));
			Assert.Equal(0, DbHelper.Nn(DBNull.Value, 0));
			Assert.Equal(7, DbHelper.Nn(7L, 0));
			// "7.5" is not converted to a whole number; the default 0 comes back instead.
			Assert.Equal(0, DbHelper.Nn("7.5", 0));
		}
	}
}
