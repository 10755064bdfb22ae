/*
 * Wraps macro text in square brackets and strips them off again.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports
{
	public static class MacroProcessorUtils
	{
		public const string StartDelimiter = "[";
		public const string EndDelimiter = "]";

		public static string GetDelimitedText(string text)
		{
			return StartDelimiter + text + EndDelimiter;
		}

		/// <summary>
		/// Trims every leading '[' and every trailing ']', so "[[a]]" gives "a".
		/// </summary>
		public static string RemoveDelimiters(string text)
		{
			return text.TrimStart(StartDelimiter[0]).TrimEnd(EndDelimiter[0]);
		}
	}
}
