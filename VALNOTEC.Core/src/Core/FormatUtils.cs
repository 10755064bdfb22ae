/*
 * Formats a double as currency, optionally scaled to thousands, millions or billions with a K, M
 * or B suffix, while keeping the culture's currency symbol, separators and sign placement.
 */
using System.Text;
using System.Globalization;

namespace VALNOTEC.Core
{
	public static class FormatUtils
	{
		private static readonly string[] ScaleSymbol = { "K", "M", "B" };

		private static readonly string[] CurrencyPositiveFormat =
		{
			"$n", "n$", "$ n", "n $"
		};
		private static readonly string[] CurrencyNegativeFormat =
		{
			"($n)", "-$n", "$-n", "$n-", 
			"(n$)", "-n$", "n-$", "n$-", 
			"-n $", "-$ n", "n $-", "$ n-", 
			"$ -n", "n- $", "($ n)", "(n $)" 
		};

		public static string FormatCurrency(this double value, NumberScaleFactor scale, NumberFormatInfo info)
		{
			if (info == null)
				info = NumberFormatInfo.CurrentInfo;

			if (scale == NumberScaleFactor.None)
				return value.ToString("c", info);

			// Each comma right after the digit placeholders divides the value by 1000, so a scale
			// with integer value 2 builds "#,0,,.00M" and 1234567 prints as 1.23M. The integer
			// value of scale must lie between 1 and 3, or the ScaleSymbol lookup throws.
			StringBuilder numberFormat = new StringBuilder("#,0");

			numberFormat.Append(',', (int)scale);
			if (info.CurrencyDecimalDigits > 0)
				numberFormat.Append('.').Append('0', info.CurrencyDecimalDigits);

			numberFormat.Append(ScaleSymbol[(int)scale - 1]);

			string formattedNumber = numberFormat.ToString();
			numberFormat.Remove(0, numberFormat.Length);

			// The custom format reads the Number* separators, so the currency separators are
			// copied into a clone, which leaves the caller's info or the read-only current info
			// untouched.
			info = (NumberFormatInfo)info.Clone();
			info.NumberDecimalSeparator = info.CurrencyDecimalSeparator;
			info.NumberGroupSeparator = info.CurrencyGroupSeparator;
			info.NumberGroupSizes = info.CurrencyGroupSizes;

			// The number is printed unsigned and the sign is placed by the culture's pattern,
			// whose index matches the order of the entries in CurrencyNegativeFormat.
			bool negative = value < 0;
			if (negative) value = -value;

			string currencyFormat = negative
				? CurrencyNegativeFormat[info.CurrencyNegativePattern]
				: CurrencyPositiveFormat[info.CurrencyPositivePattern];

			for (int i = 0; i < currencyFormat.Length; i++)
			{
				char c = currencyFormat[i];
				switch (c)
				{
					case '-':
						numberFormat.Append(info.NegativeSign);
						break;
					case '$':
						numberFormat.Append(info.CurrencySymbol);
						break;
					case 'n':
						numberFormat.Append(value.ToString(formattedNumber, info));
						break;
					default:
						numberFormat.Append(c);
						break;
				}
			}

			return numberFormat.ToString();
		}
	}
}
