/*
 * Base of numeric expressions, which can be narrowed to integer or widened to decimal. Comparison
 * builders wrap two operands in NumericComparison nodes. Comparisons are evaluated either directly
 * to bool, where only equality and less-than are offered, or into Excel boolean expressions, where
 * all six relations are offered.
 */
using System.Reflection.Emit;
using VALNOTEC.ProPricer.Model.Pricing.Excel;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
	internal abstract class NumericExpression : Expression
	{
		public abstract IntegerExpression ToInteger();
		public abstract DecimalExpression ToDecimal();
		internal abstract NumericExpression Extend(NumericExpression other);
		/// <summary>
		/// Direct evaluation offers only equality and less-than, each returning a plain bool for
		/// the given context.
		/// </summary>
		internal abstract bool EvaluateEqual(PricingContext context, NumericExpression other);
		internal abstract bool EvaluateLess(PricingContext context, NumericExpression other);
		/// <summary>
		/// Excel evaluation returns expression objects instead of bools, with one method for each
		/// of the six comparison operators.
		/// </summary>
		internal abstract ExcelBooleanExpression EvaluateEqual(ExcelPricingContext context, NumericExpression other);
		internal abstract ExcelBooleanExpression EvaluateNotEqual(ExcelPricingContext context, NumericExpression other);
		internal abstract ExcelBooleanExpression EvaluateLess(ExcelPricingContext context, NumericExpression other);
		internal abstract ExcelBooleanExpression EvaluateLessOrEqual(ExcelPricingContext context, NumericExpression other);
		internal abstract ExcelBooleanExpression EvaluateGreater(ExcelPricingContext context, NumericExpression other);
		internal abstract ExcelBooleanExpression EvaluateGreaterOrEqual(ExcelPricingContext context, NumericExpression other);

		internal new NumericExpression Optimize()
		{
			return (NumericExpression)OptimizeCore();
		}

		public sealed override BooleanExpression ToBoolean()
		{
			// Any number is true unless it equals zero; for example, 5 gives true and 0 gives
			// false.
			return NotEqual(IntegerConstant.Zero);
		}

		public sealed override NumericExpression ToNumeric()
		{
			return this;
		}

		/// <summary>
		/// These builders only construct a comparison node and do not fold constants; Optimize does
		/// that later.
		/// </summary>
		public BooleanExpression Equal(NumericExpression value)
		{
			return new NumericComparison.Equal(this, value);
		}

		public BooleanExpression NotEqual(NumericExpression value)
		{
			return new NumericComparison.NotEqual(this, value);
		}

		public BooleanExpression Less(NumericExpression value)
		{
			return new NumericComparison.Less(this, value);
		}

		public BooleanExpression LessOrEqual(NumericExpression value)
		{
			return new NumericComparison.LessOrEqual(this, value);
		}

		public BooleanExpression Greater(NumericExpression value)
		{
			return new NumericComparison.Greater(this, value);
		}

		public BooleanExpression GreateOrEqual(NumericExpression value)
		{
			return new NumericComparison.GreaterOrEqual(this, value);
		}
	}
}
