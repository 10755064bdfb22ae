/*
 * Helpers for names wrapped in parentheses, plus argument guards that throw ArgumentNullException
 * on null input.
 */
using System;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
	//--------------------------------------------------------------------------
	internal static class BOPropertyUtils
	{
		// Static members

		private static readonly char[] Quotes = new char[] { '(', ')' };
		private static readonly char[] InvalidChars = new char[] { '\\' };

		// Static methods
		internal static bool IsValidName(this string source)
		{
			// True unless the string is longer than two characters, starts with '(', ends with ')'
			// and has no parenthesis in between; for example, "(ab)" gives false, while "ab" and
			// "(a)b)" give true.
			return source.Length <= 2
				|| source[0] != '(' || source[source.Length - 1] != ')'
				|| source.IndexOfAny(Quotes, 1, source.Length - 2) >= 0;
		}

		internal static bool HasInvalidChar(this string source)
		{
			return source.IndexOfAny(InvalidChars) >= 0;
		}

		public static string ToSystemName(this string source)
		{
			// Wraps the name in parentheses, so "Cost" becomes "(Cost)", which IsValidName then
			// rejects.
			return '(' + source + ')';
		}

		public static void EnsureValidContext(IComponentContext context)
		{
			if (context == null) throw new ArgumentNullException(nameof(context));
		}

		public static void EnsureValidComponent<TObject>(TObject component) where TObject : IBOComponent
		{
			if (component == null) throw new ArgumentNullException(nameof(component));
			// After the null check, it also requires the component's EnsureIsAccessible call to
			// pass.
			component.Component.EnsureIsAccessible();
		}
	}
}
