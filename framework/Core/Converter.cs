/*
 * Turns loosely typed values such as database fields and form text into int, double, string or
 * bool, using invariant culture. A value that is missing or cannot be parsed gives 0, empty or
 * false.
 */
using System;
using System.Globalization;

namespace Welririx.Core
{
	/// <summary>Tolerant conversions: null, DBNull and text that does not parse give the type's default.</summary>
	public static class Converter
	{
		public static int CastToInt(this object value)
		{
			if (value == null || value is DBNull) return 0;
			if (value is int) return (int)value;
			if (value is bool) return (bool)value ? 1 : 0;
			// Numbers other than strings go through Convert, which rounds rather than truncates
			// (2.7 becomes 3) and throws on values beyond the int range.
			if (value is IConvertible && !(value is string)) return Convert.ToInt32(value, CultureInfo.InvariantCulture);
			string text = value.ToString().Trim();
			int i;
			// NumberStyles.Any accepts thousands separators and currency signs, so "1,234" gives
			// 1234.
			if (int.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out i)) return i;
			double d;
			// Decimal text falls back to truncation, so "2.7" gives 2, unlike the rounded numeric
			// path.
			return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? (int)d : 0;
		}

		public static double CastToDouble(object value)
		{
			if (value == null || value is DBNull) return 0;
			if (value is IConvertible && !(value is string)) return Convert.ToDouble(value, CultureInfo.InvariantCulture);
			double d;
			return double.TryParse(value.ToString().Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0;
		}

		public static string CastToString(object value)
		{
			return value == null || value is DBNull ? string.Empty : value.ToString();
		}

		public static bool CastToBool(object value)
		{
			if (value == null || value is DBNull) return false;
			if (value is bool) return (bool)value;
			string text = value.ToString().Trim();
			bool b;
			if (bool.TryParse(text, out b)) return b;
			// After "true" or "false" in any case, only "1", "yes" and "on" count as true.
			return text == "1" || text.Equals("yes", StringComparison.OrdinalIgnoreCase) || text.Equals("on", StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>Sentinel values for "not set".</summary>
	public static class NullDefault
	{
		public static readonly DateTime DateTimeDefault = new DateTime(1900, 1, 1);
	}
}
