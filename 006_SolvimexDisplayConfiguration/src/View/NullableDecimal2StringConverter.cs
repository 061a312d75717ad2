/*
 * Converts between decimals and text for bindings. Null becomes an empty string, text that parses
 * as a decimal is reformatted, and any other value passes through unchanged. ConvertBack returns a
 * decimal, or null when parsing fails.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Solvimex.Display.Configuration.View
{
	/// <summary>
	/// Nullableな数値と文字列を相互に変換するコンバーターです。
	/// </summary>
	[ValueConversion(typeof(decimal?), typeof(string))]
	public sealed class NullableDecimal2StringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return string.Empty;
			}

			decimal result;
			if (!decimal.TryParse(value.ToString(), out result))
			{
				return value;
			}

			// The parameter is the format string. Example: with "F2", a value of 3.5 gives "3.50",
			// and with no parameter the general format is used.
			string format = parameter == null ? string.Empty : parameter.ToString();
			return result.ToString(format);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null)
			{
				return null;
			}

			decimal result = 0;
			if (decimal.TryParse(value.ToString(), out result))
			{
				return result;
			}

			return null;
		}
	}
}
