/*
 * Executes pricing statements symbolically and accumulates the results as Excel decimal
 * expressions. An if statement whose condition folds to a literal runs only the chosen branch.
 * Otherwise both branches run, each under a stored condition. During that time, every AssignValue
 * call merges the new value with the old one into an IF expression. The final fields therefore
 * describe, as formulas, what every branch would have produced.
 */
using System;
using VALNOTEC.ProPricer.Model.Pricing.Core;

namespace VALNOTEC.ProPricer.Model.Pricing.Excel
{
	//======================================================================================================================
	sealed class ExcelPricingContext : PricingContextBase
	//======================================================================================================================
	{
		//--------------------------------------------------------------------------------------------------------------
		internal ExcelPricingContext(IAlgorithm algorithm, int userVariableCount)
			: base(algorithm)
		{
			// The burden arrays hold one slot per burden cost element, and this constructor leaves
			// every slot null. AssignValue's variable overload reads target.Value, so a slot must
			// be filled before it is assigned through that overload.
			this.BurdenRate = new ExcelDecimalVariable[algorithm.BurdenCostElements.Count];
			this.BurdenBase = new ExcelDecimalVariable[algorithm.BurdenCostElements.Count];
			this.BurdenCost = new ExcelDecimalVariable[algorithm.BurdenCostElements.Count];

			// Index of the total price element within the burden cost element arrays.
			this.TotalPriceIndex = algorithm.TotalPriceElement.Position;

			this.UserVariable = VALNOTEC.Core.ArrayHelper.Create<ExcelDecimalExpression>(userVariableCount);
		}
		//--------------------------------------------------------------------------------------------------------------

		#region Methods...
		internal void Execute(Statement code)
		{
			code.Execute(this);
		}

		internal void Execute(IfStatement source)
		{
			// The condition is evaluated into an expression, which may fold to a literal.
			var condition = source.Condition.Evaluate(this);

			// A literal condition runs only the taken branch, with no IF wrapping.
			if (condition.IsValue)
			{
				(condition.Value ? source.TrueStatement : source.FalseStatement).Execute(this);
				return;
			}

			// The false branch runs first under the inverted condition, then the true branch under
			// the original. Each true-branch assignment then wraps the false-branch result: with
			// T=a before "if c then T=b else T=d", T becomes IF(inverse of c,d,a), then
			// IF(c,b,IF(inverse of c,d,a)), which ToConditional can simplify. Nop branches are
			// skipped entirely.
			if (source.FalseStatement != Statement.Nop)
				this.Execute(condition.Invert(), source.FalseStatement);

			if (source.TrueStatement != Statement.Nop)
				this.Execute(condition, source.TrueStatement);
		}

		void Execute(ExcelBooleanExpression condition, Statement statement)
		{
			// The condition is active only while this statement runs and is cleared afterwards.
			this.condition = condition;
			statement.Execute(this);
			this.condition = null;
		}

		internal void AssignValue(ref ExcelDecimalExpression target, ExcelDecimalExpression source)
		{
			var @value = source;

			// Under a condition, the new value is IF(condition, source, old target), folded and
			// merged through ExcelDecimalExpression.Conditional.
			if (this.condition != null)
				@value = ExcelDecimalExpression.Conditional(this.condition, source, target);

			// Leaving the target untouched when the value is unchanged keeps the existing
			// reference.
			if (target.Equals(@value))
				return; // prevent superfluous assignments...

			target = @value;
		}

		internal void AssignValue(ref ExcelDecimalVariable target, ExcelDecimalExpression source)
		{
			var @value = source;

			// Same merging as above, applied to the variable's current value.
			if (this.condition != null)
				@value = ExcelDecimalExpression.Conditional(this.condition, source, target.Value);

			// Skipping an unchanged value matters here because setting Value discards the
			// variable's cached accessor.
			if (target.Value.Equals(@value))
				return; // prevent superfluous assignments...

			target.Value = @value;
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Fields...
		public ExcelIntegerExpression ContractType;
		public ExcelIntegerExpression FeeBase;
		public ExcelIntegerExpression ResourceType;
		public ExcelDecimalExpression FeeOverride;
		public ExcelDecimalExpression ScheduledRate;
		public ExcelDecimalExpression Hours;
		public ExcelDecimalExpression WorkHoursPerWeek = 0;
		public ExcelDecimalExpression PremiumHoursPerWeek = 0;
		public ExcelDecimalExpression PremiumRate = 0;
		public ExcelDecimalExpression HolidayHours = 0;
		public ExcelDecimalExpression PTOHours = 0;
		public ExcelDecimalExpression OtherHours = 0;
		public ExcelDecimalExpression DirectRate;
		public ExcelDecimalExpression DirectCost;
		public readonly ExcelDecimalVariable[] BurdenRate;
		public readonly ExcelDecimalVariable[] BurdenBase;
		public ExcelDecimalExpression[] BurdenCapFactor;
		public readonly ExcelDecimalVariable[] BurdenCost;
		public readonly ExcelDecimalExpression[] UserVariable;
		public readonly int TotalPriceIndex;
		public bool GenerateRawBurdenBase;
		public ExcelDecimalExpression BaseDirectCost;
		/// <summary>
		/// The condition under which the current branch executes; null outside a non-literal if
		/// statement.
		/// </summary>
		ExcelBooleanExpression condition;
		#endregion

		//--------------------------------------------------------------------------------------------------------------
	}
	//======================================================================================================================
}
