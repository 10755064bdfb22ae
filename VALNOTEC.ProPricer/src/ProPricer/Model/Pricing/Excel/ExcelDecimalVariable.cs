/*
 * Models a named intermediate value that may live in a spreadsheet cell. With no cell it is
 * transparent and behaves exactly like its current value for folding, parenthesisation and
 * reduction. With a cell, its formula is the cell reference and it is never treated as a literal.
 * GetAccessor hands out a Reference that captures the value at that moment. When reduced, a
 * Reference resolves either to the cell or to the captured value, depending on whether the
 * variable has been reassigned since then.
 */
using System;

namespace VALNOTEC.ProPricer.Model.Pricing.Excel
{
	//======================================================================================================================
	public sealed class ExcelDecimalVariable : ExcelDecimalExpression
	//======================================================================================================================
	{
		//--------------------------------------------------------------------------------------------------------------

		public ExcelDecimalVariable(string cell, ExcelDecimalExpression value)
		{
			// An empty cell name is stored as null, so null alone means "no cell".
			this.cell = cell != string.Empty ? cell : null;
			this.value = value;
		}

		//--------------------------------------------------------------------------------------------------------------

		#region Properties...
		public ExcelDecimalExpression Value
		{
			get { return this.value; }
			set
			{
				// Clearing the cached accessor makes the next GetAccessor build a fresh Reference
				// that captures this new value.
				this.value = value;
				this.accessor = null;
			}
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Public methods...
		public override bool Equals(ExcelExpression other)
		{
			return this.Equals(other as ExcelDecimalVariable);
		}

		public bool Equals(ExcelDecimalVariable other)
		{
			// Two variables are equal when they have the same cell (or both have none) and equal
			// values.
			return ReferenceEquals(this, other) ||
				   ((other != null) &&
					(this.cell == other.cell) &&
					this.value.Equals(other.value));
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Protected methods...
		protected override string GetCellCore()
		{
			return this.cell;
		}

		protected override bool IsValueCore()
		{
			// Only a variable with no cell can fold as a literal; a cell-backed variable must stay
			// a reference in the formula.
			return (this.cell == null) && this.value.IsValue;
		}

		protected override double GetValueCore()
		{
			return this.value.Value;
		}

		protected override BinaryOperator QueryBinaryOperator()
		{
			// A cell reference needs no parentheses. Without a cell, the value's own operator
			// decides.
			return this.cell != null ? null : QueryBinaryOperator(this.value);
		}

		protected override string GetFormulaCore()
		{
			return this.cell;
		}

		protected override ExcelExpression ReduceCore(ReduceContext context)
		{
			// A cell-backed variable reduces to itself. One without a cell is replaced by its
			// reduced value, which inlines it.
			return this.cell != null ? this : context.Reduce(this.value);
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Internal methods...
		internal ExcelDecimalExpression GetAccessor()
		{
			// Without a cell there is nothing to refer to, so the current value is handed out
			// directly.
			if (this.cell == null)
				return this.value;

			// One Reference is cached per assigned value, so repeated reads between assignments
			// share a single instance.
			return this.accessor ?? (this.accessor = new Reference(this));
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Private classes...
		//==========================================================================================================
		sealed class Reference : ExcelDecimalExpression
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			internal Reference(ExcelDecimalVariable target)
			{
				// Points back at a variable and records the value the variable held at creation.
				this.target = target;
				this.value = target.value;
			}
			//--------------------------------------------------------------------------------------------------
			public override bool Equals(ExcelExpression other)
			{
				return this.Equals(other as Reference);
			}

			public bool Equals(Reference other)
			{
				// Two References are equal only when they point at the same variable instance and
				// captured equal values.
				return ReferenceEquals(this, other) ||
					   ((other != null) &&
						ReferenceEquals(this.target, other.target) &&
						this.value.Equals(other.value));
			}

			protected override string GetCellCore()
			{
				return this.target.cell;
			}

			protected override string GetFormulaCore()
			{
				// A Reference has no formula of its own; it must be reduced to the variable or to
				// its captured value before formula text is generated.
				throw new InvalidOperationException();
			}

			protected override ExcelExpression ReduceCore(ReduceContext context)
			{
				// Set while the variable's current value is being reduced. If that value contains
				// this same Reference, as in x = x + 1, the inner visit stops here instead of
				// recursing forever.
				if (this.reducingTargetValue)
					return this;

				// If the variable has not been reassigned since capture, the cell reference is
				// correct.
				if (!ReferenceEquals(this.value, this.target.value))
				{
					var value = context.Reduce(this.value);

					this.reducingTargetValue = true;
					var targetValue = context.Reduce(this.target.value);
					this.reducingTargetValue = false;

					// The captured and current values differ even after reduction, so the cell
					// will hold a newer value; the captured value is returned inline.
					if (!value.Equals(targetValue))
						return value;
				}

				return this.target;
			}
			//--------------------------------------------------------------------------------------------------
			ExcelDecimalVariable target;
			/// <summary>
			/// The captured value; it differs from target.value once the variable has been
			/// reassigned.
			/// </summary>
			ExcelDecimalExpression value; // NOTE: This allows us to come out of the variable after its last use.
			bool reducingTargetValue;
			//--------------------------------------------------------------------------------------------------
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Private fields...
		string cell;
		/// <summary>
		/// The current value, replaced through the Value setter.
		/// </summary>
		ExcelDecimalExpression value;
		/// <summary>
		/// Cached Reference for the current value; null after each reassignment.
		/// </summary>
		Reference accessor;
		#endregion

		//--------------------------------------------------------------------------------------------------------------
	}
	//======================================================================================================================
}
