/*
 * Helpers that give DynamicMethod.CreateDelegate a typed result and convert any expression to
 * integer or decimal through its numeric form.
 */
using System.Reflection.Emit;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
	internal static class Extensions
	{
		public static T CreateDelegate<T>(this DynamicMethod method)
		{
			return (T)(object)method.CreateDelegate(typeof(T));
		}

		/// <summary>
		/// A boolean goes through IntegerConverter first, giving 1 or 0, while a text expression
		/// throws from ToNumeric.
		/// </summary>
		public static IntegerExpression ToInteger(this Expression source)
		{
			return source.ToNumeric().ToInteger();
		}

		public static DecimalExpression ToDecimal(this Expression source)
		{
			return source.ToNumeric().ToDecimal();
		}
	}
}
