/*
 * Builds numeric Excel formulas as immutable expression trees and folds constant parts to plain
 * numbers as it goes. Literals and raw formula text enter through implicit conversions. The
 * operators, Power, Round and the comparisons each compute a literal result when every input is a
 * literal, skip identities such as x+0, x*1 and x/1, and otherwise create an operator node. Each
 * node type supplies structural equality, its Excel formula text (operator nodes add the
 * parentheses Excel precedence requires), a reduction step that returns the same instance when
 * nothing below it changed, and a ToConditional override. ToConditional pushes an IF down into the
 * one operand where the two branches differ.
 */
using System;
using System.Globalization;

namespace VALNOTEC.ProPricer.Model.Pricing.Excel
{
	//======================================================================================================================
	public abstract class ExcelDecimalExpression : ExcelExpression
	//======================================================================================================================
	{
		//--------------------------------------------------------------------------------------------------------------

		#region Static fields...
		public static readonly ExcelDecimalExpression Zero = new ValueExpression(0);
		/// <summary>
		/// Converting 0 or 1 returns these shared instances instead of allocating a new literal
		/// node each time.
		/// </summary>
		public static readonly ExcelDecimalExpression One = new ValueExpression(1);
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Properties...
		public double Value
		{
			// Only literal-backed nodes override GetValueCore, so read Value only after IsValue is
			// true, or the base implementation throws.
			get { return GetValueCore(); }
		}

		public bool IsZero
		{
			// IsValue is tested first so that non-literal nodes never reach the throwing Value
			// getter.
			get { return IsValue && (Value == 0); }
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Protected methods...
		protected virtual double GetValueCore()
		{
			// Reached by every node that is not a literal, so callers must guard with IsValue.
			throw new InvalidOperationException();
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Internal methods...
		internal new ExcelDecimalExpression Evaluate()
		{
			// Narrows the base result to the decimal type; the cast throws if the base returns a
			// different expression kind.
			return (ExcelDecimalExpression) base.Evaluate();
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Public operators...
		public static implicit operator ExcelDecimalExpression(double value)
		{
			// Exact comparisons pick the shared Zero and One; any other double, for example 2.5,
			// becomes a new literal node.
			if (value == 0)
				return Zero;

			if (value == 1)
				return One;

			return new ValueExpression(value);
		}

		public static implicit operator ExcelDecimalExpression(string formula)
		{
			// The text is kept verbatim as the formula and is never treated as a literal, so none
			// of the constant folding below applies to it.
			return new FormulaExpression(formula);
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Internal methods...
		internal ExcelDecimalVariable ToVariable(string cell)
		{
			// Binds this expression as the value of a variable that is written to the given cell.
			return new ExcelDecimalVariable(cell, this);
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Public operators...
		public static ExcelDecimalExpression operator -(ExcelDecimalExpression operand)
		{
			// A literal is negated numerically, for example 3 becomes -3, so NegateOperator only
			// ever wraps a non-literal operand.
			if (operand.IsValue)
				return -operand.Value;

			return new NegateOperator(operand);
		}

		public static ExcelDecimalExpression operator +(ExcelDecimalExpression left, ExcelDecimalExpression right)
		{
			// Zero operands vanish first, so x+0 returns x itself and no node is built. Two
			// literals then fold, for example 2+3 becomes the literal 5.
			if (left.IsZero)
				return right;

			if (right.IsZero)
				return left;

			if (left.IsValue && right.IsValue)
				return left.Value + right.Value;

			return new AddOperator(left, right);
		}

		public static ExcelDecimalExpression operator -(ExcelDecimalExpression left, ExcelDecimalExpression right)
		{
			// 0-x becomes -x, which is itself folded when x is a literal. x-0 returns x unchanged.
			if (left.IsZero)
				return -right;

			if (right.IsZero)
				return left;

			if (left.IsValue && right.IsValue)
				return left.Value - right.Value;

			return new SubtractOperator(left, right);
		}

		public static ExcelDecimalExpression operator *(ExcelDecimalExpression left, ExcelDecimalExpression right)
		{
			// Literal 0, 1 and -1 on either side short-circuit. 0*x returns the zero operand, 1*x
			// returns x, and -1*x becomes -x.
			if (left.IsValue)
			{
				if (left.Value == 0) return left;
				if (left.Value == 1) return right;
				if (left.Value == -1) return -right;
			}

			if (right.IsValue)
			{
				if (right.Value == 0) return right;
				if (right.Value == 1) return left;
				if (right.Value == -1) return -left;
			}

			// Only reached when neither literal is 0, 1 or -1, for example 2*4 becomes the literal
			// 8.
			if (left.IsValue && right.IsValue)
				return left.Value * right.Value;

			return new MultiplyOperator(left, right);
		}

		public static ExcelDecimalExpression operator /(ExcelDecimalExpression left, ExcelDecimalExpression right)
		{
			// 0/x returns the zero literal whatever x is.
			if (left.IsZero) 
				return left;

			if (right.IsValue)
			{
				// Division by a literal zero yields zero. This matches the IF(d=0,0,...) guard
				// that DivideOperator emits for non-literal divisors.
				if (right.Value == 0) return right;
				if (right.Value == 1) return left;
				if (right.Value == -1) return -left;
			}

			if (left.IsValue && right.IsValue)
				return left.Value / right.Value;

			// A DivideOperator built here has a non-literal on at least one side; its formula adds
			// the zero guard only when the divisor is non-literal.
			return new DivideOperator(left, right);
		}

		public ExcelDecimalExpression Power(ExcelDecimalExpression exponent)
		{
			// A literal base of 0 or 1 is returned before the exponent is examined.
			if (IsValue)
			{
				if ((Value == 0) || (Value == 1))
					return this;
			}

			// An exponent of 0 yields the shared One, and an exponent of 1 returns the base
			// unchanged.
			if (exponent.IsValue)
			{
				if (exponent.Value == 0)
					return 1;

				if (exponent.Value == 1)
					return this;
			}

			// Both sides are literals, for example 2 and 3, so the result is the literal
			// Math.Pow(2, 3) = 8.
			if (IsValue && exponent.IsValue)
				return Math.Pow(Value, exponent.Value);

			return new PowerOperator(this, exponent);
		}

		public ExcelDecimalExpression Round(ExcelIntegerExpression precision)
		{
			// A literal zero stays zero for any precision, even a non-literal one.
			if (IsZero)
				return this;

			// With both operands literal, the rounding is done now with PPMath.Round, and the
			// result is converted back to a decimal expression.
			if (IsValue && precision.IsValue)
				return (ExcelDecimalExpression) ProPricer.General.PPMath.Round(Value, precision.Value);

			return new RoundOperator(this, precision);
		}

		internal ExcelBooleanExpression Equal(ExcelDecimalExpression other)
		{
			// Each comparison below folds to a boolean literal when both sides are literals, for
			// example 2 < 3 gives true. Otherwise it builds a ComparisonOperator node.
			if (IsValue && other.IsValue)
				return Value == other.Value;

			return ComparisonOperator.Equal(this, other);
		}

		internal ExcelBooleanExpression NotEqual(ExcelDecimalExpression other)
		{
			if (IsValue && other.IsValue)
				return Value != other.Value;

			return ComparisonOperator.NotEqual(this, other);
		}

		internal ExcelBooleanExpression Less(ExcelDecimalExpression other)
		{
			if (IsValue && other.IsValue)
				return Value < other.Value;

			return ComparisonOperator.Less(this, other);
		}

		internal ExcelBooleanExpression LessOrEqual(ExcelDecimalExpression other)
		{
			if (IsValue && other.IsValue)
				return Value <= other.Value;

			return ComparisonOperator.LessOrEqual(this, other);
		}

		internal ExcelBooleanExpression Greater(ExcelDecimalExpression other)
		{
			if (IsValue && other.IsValue)
				return Value > other.Value;

			return ComparisonOperator.Greater(this, other);
		}

		internal ExcelBooleanExpression GreaterOrEqual(ExcelDecimalExpression other)
		{
			if (IsValue && other.IsValue)
				return Value >= other.Value;

			return ComparisonOperator.GreaterOrEqual(this, other);
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Internal methods...
		internal static ExcelDecimalExpression Conditional(ExcelBooleanExpression condition, ExcelDecimalExpression trueExpression, ExcelDecimalExpression falseExpression)
		{
			// A literal condition just selects one branch. Otherwise the true branch's own
			// ToConditional runs, so each node type can merge the two branches in its own way.
			if (condition.IsValue)
				return condition.Value ? trueExpression : falseExpression;

			return trueExpression.ToConditional(condition, falseExpression);
		}

		internal virtual ExcelDecimalExpression ToConditional(ExcelBooleanExpression condition, ExcelDecimalExpression falseExpression)
		{
			// Identical branches need no IF: IF(c,x,x) is just x.
			if (Equals(falseExpression))
				return this;

			return new ConditionalOperator(condition, this, falseExpression);
		}

		internal ExcelIntegerExpression ToInteger()
		{
			// A literal is truncated by the C# cast, for example 2.7 becomes 2. Any other operand
			// is wrapped in an INT() node.
			if (IsValue)
				return (int) Value;

			return new IntOperator(this);
		}

		protected virtual BinaryOperator QueryBinaryOperator()
		{
			// Only binary operator nodes return non-null. A variable without a cell forwards the
			// call to its value. Formula builders use this to decide whether an operand needs
			// parentheses.
			return null;
		}

		protected static BinaryOperator QueryBinaryOperator(ExcelDecimalExpression target)
		{
			// C# lets a derived class call this protected instance method only through its own
			// type, so this static helper lets a derived class query any other expression.
			return target.QueryBinaryOperator();
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------

		#region Private classes...
		//==========================================================================================================
		sealed class ValueExpression : ExcelDecimalExpression
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			public ValueExpression(double value)
			{
				// A numeric literal node and the only type here that reports IsValue as true.
				this.value = value;
			}
			//--------------------------------------------------------------------------------------------------
			protected override bool IsValueCore()
			{
				return true;
			}

			protected override double GetValueCore()
			{
				return this.value;
			}

			public override bool Equals(ExcelExpression other)
			{
				// Two literals are equal when their doubles are equal; any other kind of
				// expression compares as unequal.
				return this.Equals(other as ValueExpression);
			}

			public bool Equals(ValueExpression other)
			{
				return (ReferenceEquals(this, other)) ||
					   ((other != null) && (this.value == other.value));
			}

			protected override string GetFormulaCore()
			{
				// The invariant culture keeps '.' as the decimal separator, for example 0.5 is
				// written "0.5" whatever the machine locale is.
				return this.value.ToString(CultureInfo.InvariantCulture);
			}
			//--------------------------------------------------------------------------------------------------
			double value;
			//--------------------------------------------------------------------------------------------------
		}

		//==========================================================================================================
		sealed class FormulaExpression : ExcelDecimalExpression
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			public FormulaExpression(string formula)
			{
				// Holds raw Excel formula text. Equality is ordinal string equality of that text.
				this.formula = formula;
			}
			//--------------------------------------------------------------------------------------------------
			public override bool Equals(ExcelExpression other)
			{
				return this.Equals(other as FormulaExpression);
			}

			public bool Equals(FormulaExpression other)
			{
				return (ReferenceEquals(this, other)) ||
					   ((other != null) && (this.formula == other.formula));
			}

			protected override string GetFormulaCore()
			{
				return this.formula;
			}
			//--------------------------------------------------------------------------------------------------
			string formula;
			//--------------------------------------------------------------------------------------------------
		}

		//--------------------------------------------------------------------------------------------------

		//==========================================================================================================
		internal sealed class ConditionalOperator : ExcelDecimalExpression
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			internal ConditionalOperator(ExcelBooleanExpression condition,
										 ExcelDecimalExpression trueOperand, ExcelDecimalExpression falseOperand)
			{
				// An IF(condition, trueOperand, falseOperand) node over decimal branches. The
				// fields are internal so that reduction code can read them.
				this.condition = condition;
				this.trueOperand = trueOperand;
				this.falseOperand = falseOperand;
			}
			//--------------------------------------------------------------------------------------------------
			public override bool Equals(ExcelExpression other)
			{
				return this.Equals(other as ConditionalOperator);
			}

			public bool Equals(ConditionalOperator other)
			{
				if (ReferenceEquals(this, other))
					return true;

				if (other == null)
					return false;

				// Same condition: both branches must match pairwise.
				if (this.condition.Equals(other.condition))
					return this.trueOperand.Equals(other.trueOperand) &&
						   this.falseOperand.Equals(other.falseOperand);

				// Otherwise the node also counts as equal to its mirror image, IF(c,a,b) and
				// IF(inverse of c,b,a), checked by inverting the other node's condition.
				return this.condition.Equals(other.condition.Invert()) &&
					   this.trueOperand.Equals(other.falseOperand) &&
					   this.falseOperand.Equals(other.trueOperand);
			}

			//--------------------------------------------------------------------------------------------------
			protected override string GetFormulaCore()
			{
				// The condition formula is inserted as it stands, giving for example
				// IF(A1>0,B1,C1).
				return "IF(" + this.condition.Formula +
							"," + this.trueOperand.Formula +
							"," + this.falseOperand.Formula +
							")";
			}

			protected override ExcelExpression ReduceCore(ReduceContext context)
			{
				// Reduction of the IF is left entirely to the context's dedicated overload for
				// conditional nodes.
				return context.ReduceCore(this);
			}
			//--------------------------------------------------------------------------------------------------
			internal override ExcelDecimalExpression ToConditional(ExcelBooleanExpression condition, ExcelDecimalExpression falseExpression)
			{
				// This IF is the new true branch and falseExpression is the old value. When the
				// old value is also an IF on the same condition (or its inverse) and shares one
				// branch, only the differing branch is nested under the new condition, instead of
				// wrapping both IFs whole.
				var conditionalExpresssion = falseExpression as ConditionalOperator;

				if (conditionalExpresssion != null)
				{
					// Same condition and same true branch: IF(c,a,x) against IF(c,a,y) becomes
					// IF(c, a, IF(outer, x, y)).
					if (this.condition.Equals(conditionalExpresssion.condition))
					{
						if (this.trueOperand.Equals(conditionalExpresssion.trueOperand))
						{
							if (this.falseOperand.Equals(conditionalExpresssion.falseOperand))
								return this;

							return new ConditionalOperator(this.condition, this.trueOperand,
														   this.falseOperand.ToConditional(condition, conditionalExpresssion.falseOperand));
						}
						else if (this.falseOperand.Equals(conditionalExpresssion.falseOperand))
						{
							return new ConditionalOperator(this.condition,
														   this.trueOperand.ToConditional(condition, conditionalExpresssion.trueOperand), this.falseOperand);
						}
					}
					else if (this.condition.Equals(conditionalExpresssion.condition.Invert()))
					{
						// The inverted case pairs this node's true branch with the other node's
						// false branch, and the reverse, before merging in the same way.
						if (this.trueOperand.Equals(conditionalExpresssion.falseOperand))
						{
							if (this.falseOperand.Equals(conditionalExpresssion.trueOperand))
								return this;

							return new ConditionalOperator(this.condition, this.trueOperand,
														   this.falseOperand.ToConditional(condition, conditionalExpresssion.trueOperand));
						}
						else if (this.falseOperand.Equals(conditionalExpresssion.trueOperand))
						{
							return new ConditionalOperator(this.condition,
														   this.trueOperand.ToConditional(condition, conditionalExpresssion.falseOperand), this.falseOperand);
						}
					}
				}

				// No shared structure was found, so a plain IF with the outer condition wraps both
				// whole expressions.
				return new ConditionalOperator(condition, this, falseExpression);
			}
			//--------------------------------------------------------------------------------------------------
			internal ExcelBooleanExpression condition;
			/// <summary>
			/// trueOperand and falseOperand are the values used when the condition holds and when
			/// it fails.
			/// </summary>
			internal ExcelDecimalExpression trueOperand;
			internal ExcelDecimalExpression falseOperand;
			//--------------------------------------------------------------------------------------------------
		}

		//--------------------------------------------------------------------------------------------------

		//==========================================================================================================
		sealed class IntOperator : ExcelIntegerExpression
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			public IntOperator(ExcelDecimalExpression operand)
			{
				// Converts a decimal expression to an integer one by emitting Excel's INT() around
				// it. Created only by ToInteger for non-literal operands.
				this.operand = operand;
			}
			//--------------------------------------------------------------------------------------------------
			public override bool Equals(ExcelExpression other)
			{
				return this.Equals(other as IntOperator);
			}

			public bool Equals(IntOperator other)
			{
				return (ReferenceEquals(this, other)) ||
					   ((other != null) && this.operand.Equals(other.operand));
			}

			protected override string GetFormulaCore()
			{
				return "INT(" + this.operand.Formula + ")";
			}

			protected override ExcelExpression ReduceCore(ReduceContext context)
			{
				// Returns the same node when the operand reduced to the same reference, so
				// unchanged subtrees keep their identity.
				var operand = context.Reduce(this.operand);

				if (ReferenceEquals(this.operand, operand))
					return this;

				return new IntOperator(operand);
			}
			//--------------------------------------------------------------------------------------------------
			ExcelDecimalExpression operand;
			//--------------------------------------------------------------------------------------------------
		}

		//==========================================================================================================
		sealed class NegateOperator : ExcelDecimalExpression
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			public NegateOperator(ExcelDecimalExpression operand)
			{
				// Unary minus over a non-literal operand.
				this.operand = operand;
			}
			//--------------------------------------------------------------------------------------------------
			public override bool Equals(ExcelExpression other)
			{
				return this.Equals(other as NegateOperator);
			}

			public bool Equals(NegateOperator other)
			{
				return (ReferenceEquals(this, other)) ||
					   ((other != null) && this.operand.Equals(other.operand));
			}

			protected override string GetFormulaCore()
			{
				var operand = this.operand.Formula;

				// Binary operands get parentheses, -(a+b), so the minus applies to the whole
				// operand. A guarded division reports no binary operator, because its IF(...)
				// wrapper is already a self-contained call.
				if (this.operand.QueryBinaryOperator() != null)
					operand = "(" + operand + ")";

				return "-" + operand;
			}

			protected override ExcelExpression ReduceCore(ReduceContext context)
			{
				var operand = context.Reduce(this.operand);

				if (ReferenceEquals(this.operand, operand))
					return this;

				return new NegateOperator(operand);
			}
			//--------------------------------------------------------------------------------------------------
			ExcelDecimalExpression operand;
			//--------------------------------------------------------------------------------------------------
		}

		//--------------------------------------------------------------------------------------------------

		//==========================================================================================================
		new protected abstract class BinaryOperator : ExcelDecimalExpression
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			protected BinaryOperator(ExcelDecimalExpression left, ExcelDecimalExpression right)
			{
				// Shared base for the four arithmetic operators. It provides the left-operand
				// parenthesisation, equality that respects commutativity, reduction and
				// conditional merging. Subclasses supply Priority, IsCommutative and the
				// right-operand formatting.
				this.left = left;
				this.right = right;
			}
			//--------------------------------------------------------------------------------------------------
			public virtual bool IsCommutative { get { return false; } }

			/// <summary>
			/// Higher binds tighter: 0 for addition and subtraction, 1 for multiplication and
			/// division.
			/// </summary>
			public abstract int Priority { get; }

			/// <summary>
			/// Identifies this node as a binary operator so that enclosing formulas can compare
			/// priorities.
			/// </summary>
			protected override BinaryOperator QueryBinaryOperator()
			{
				return this;
			}
			//--------------------------------------------------------------------------------------------------
			protected string GetLeftFormula()
			{
				var leftFormula = this.left.Formula;
				var binaryOperator = this.left.QueryBinaryOperator();

				// Only a lower-priority left operand needs parentheses, for example (a+b)*c. An
				// equal priority does not, because Excel evaluates left to right: a-b+c.
				if ((binaryOperator != null) && (binaryOperator.Priority < this.Priority))
					leftFormula = "(" + leftFormula + ")";

				return leftFormula;
			}
			//--------------------------------------------------------------------------------------------------
			public override bool Equals(ExcelExpression other)
			{
				if (ReferenceEquals(this, other))
					return true;

				var binaryOperator = other as BinaryOperator;

				// Nodes must have the exact same runtime type, so an AddOperator never equals a
				// SubtractOperator with the same operands.
				if ((binaryOperator == null) || (this.GetType() != other.GetType()))
					return false;

				if (this.left.Equals(binaryOperator.left))
					return this.right.Equals(binaryOperator.right);

				// Commutative operators also match with operands swapped, so a+b equals b+a but
				// a-b never equals b-a.
				if (this.IsCommutative)
					return this.left.Equals(binaryOperator.right) && 
						   this.right.Equals(binaryOperator.left);

				return false;
			}

			protected sealed override ExcelExpression ReduceCore(ReduceContext context)
			{
				// Both operands are reduced. When neither changes by reference, the original node
				// is kept; otherwise a copy of the same operator type is made through CreateNew.
				var left = context.Reduce(this.left);
				var right = context.Reduce(this.right);

				if (ReferenceEquals(this.left, left) &&
					ReferenceEquals(this.right, right))
					return this;

				return this.CreateNew(left, right);
			}

			internal sealed override ExcelDecimalExpression ToConditional(ExcelBooleanExpression condition, ExcelDecimalExpression falseExpression)
			{
				// Merges IF(c, this, falseExpression) when both are the same operator type and
				// share one operand. For example, IF(c, a*b, a*d) becomes a*IF(c,b,d).
				var binaryExpression = falseExpression as BinaryOperator;

				if ((binaryExpression != null) && (this.GetType() == binaryExpression.GetType()))
				{
					if (this.left.Equals(binaryExpression.left))
					{
						if (this.right.Equals(binaryExpression.right))
							return this;

						// The left operands match, so only the right operands differ and need the
						// IF.
						return this.CreateNew(this.left, this.right.ToConditional(condition, binaryExpression.right));
					}
					else if (this.right.Equals(binaryExpression.right))
					{
						return this.CreateNew(left.ToConditional(condition, binaryExpression.left), right);
					}
					else if (this.IsCommutative)
					{
						// For commutative operators, crossed matches are also tried, so IF(c, a+b,
						// d+a) becomes a+IF(c,b,d).
						if (this.left.Equals(binaryExpression.right))
						{
							if (this.right.Equals(binaryExpression.left))
								return this;

							return this.CreateNew(this.left, this.right.ToConditional(condition, binaryExpression.left));
						}
						else if (this.right.Equals(binaryExpression.left))
						{
							return this.CreateNew(this.left.ToConditional(condition, binaryExpression.right), this.right);
						}
					}
				}

				// No operand in common, so both whole expressions go into a plain IF.
				return new ConditionalOperator(condition, this, falseExpression);
			}

			private BinaryOperator CreateNew(ExcelDecimalExpression left, ExcelDecimalExpression right)
			{
				// MemberwiseClone copies the concrete subclass, so the right operator type is kept
				// without a per-subclass factory; only the two operand fields are then replaced.
				var operation = (BinaryOperator) this.MemberwiseClone();

				operation.left = left;
				operation.right = right;

				return operation;
			}
			//--------------------------------------------------------------------------------------------------
			protected ExcelDecimalExpression left, right;
			//--------------------------------------------------------------------------------------------------
		}

		//--------------------------------------------------------------------------------------------------

		//==========================================================================================================
		sealed class AddOperator : BinaryOperator
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			public AddOperator(ExcelDecimalExpression left, ExcelDecimalExpression right)
				: base(left, right)
			{
			}
			//--------------------------------------------------------------------------------------------------
			public override int Priority
			{
				// Addition is commutative and has the lowest priority.
				get { return 0; }
			}

			public override bool IsCommutative
			{
				get { return true; }
			}
			//--------------------------------------------------------------------------------------------------
			protected override string GetFormulaCore()
			{
				var leftFormula = this.GetLeftFormula();
				var rightFormula = this.right.Formula;

				// The right operand is parenthesised only when it is a subtraction, giving for
				// example a+(b-c). Other additions and higher-priority operators are written bare.
				if (this.right.QueryBinaryOperator() is SubtractOperator)
					rightFormula = "(" + rightFormula + ")";

				return leftFormula + "+" + rightFormula;
			}
			//--------------------------------------------------------------------------------------------------
		}

		//==========================================================================================================
		sealed class SubtractOperator : BinaryOperator
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			public SubtractOperator(ExcelDecimalExpression left, ExcelDecimalExpression right)
				: base(left, right)
			{
			}
			//--------------------------------------------------------------------------------------------------
			public override int Priority
			{
				// Non-commutative, so a-b is never matched against b-a in Equals or ToConditional.
				get { return 0; }
			}
			//--------------------------------------------------------------------------------------------------
			protected override string GetFormulaCore()
			{
				var leftFormula = this.GetLeftFormula();
				var rightFormula = this.right.Formula;
				var binaryOperator = this.right.QueryBinaryOperator();

				// A right operand of equal or lower priority must be parenthesised to keep its
				// grouping: a-(b+c) and a-(b-c), but a-b*c.
				if ((binaryOperator != null) && (binaryOperator.Priority <= this.Priority))
					rightFormula = "(" + rightFormula + ")";

				return leftFormula + "-" + rightFormula;
			}
			//--------------------------------------------------------------------------------------------------
		}

		//==========================================================================================================
		sealed class MultiplyOperator : BinaryOperator
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			public MultiplyOperator(ExcelDecimalExpression left, ExcelDecimalExpression right)
				: base(left, right)
			{
			}
			//--------------------------------------------------------------------------------------------------
			public override int Priority
			{
				// Commutative, with the higher priority.
				get { return 1; }
			}

			public override bool IsCommutative
			{
				get { return true; }
			}
			//--------------------------------------------------------------------------------------------------
			protected override string GetFormulaCore()
			{
				var leftFormula = this.GetLeftFormula();
				var rightFormula = this.right.Formula;
				var binaryOperator = this.right.QueryBinaryOperator();

				// Every binary right operand except another multiplication is parenthesised, for
				// example a*(b+c) and a*(b/2), while a*b*c stays bare.
				if ((binaryOperator != null) && !(binaryOperator is MultiplyOperator))
					rightFormula = "(" + rightFormula + ")";

				return leftFormula + "*" + rightFormula;
			}
			//--------------------------------------------------------------------------------------------------
		}

		//==========================================================================================================
		sealed class DivideOperator : BinaryOperator
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			public DivideOperator(ExcelDecimalExpression left, ExcelDecimalExpression right)
				: base(left, right)
			{
			}
			//--------------------------------------------------------------------------------------------------
			public override int Priority
			{
				// Same priority as multiplication but not commutative.
				get { return 1; }
			}

			protected override BinaryOperator QueryBinaryOperator()
			{
				// With a non-literal divisor the formula is wrapped in IF(...), which is a
				// self-contained call. It then reports no binary operator, so enclosing formulas
				// add no parentheses around it.
				return this.right.IsValue ? base.QueryBinaryOperator() : null;
			}
			//--------------------------------------------------------------------------------------------------
			protected override string GetFormulaCore()
			{
				var leftFormula = this.GetLeftFormula();
				var originalRightFormula = this.right.Formula;
				var rightFormula = originalRightFormula;

				// Any binary divisor is parenthesised, for example a/(b*c).
				if (this.right.QueryBinaryOperator() != null)
					rightFormula = "(" + rightFormula + ")";

				var formula = leftFormula + "/" + rightFormula;

				// A non-literal divisor gets a zero guard, so x/y is written IF(y=0,0,x/y). The
				// condition uses the unparenthesised divisor text, for example
				// IF(b+c=0,0,a/(b+c)).
				if (!this.right.IsValue)
					formula = "IF(" + originalRightFormula + "=0,0," + formula + ")";

				return formula;
			}
			//--------------------------------------------------------------------------------------------------
		}

		//==========================================================================================================
		sealed class PowerOperator : ExcelDecimalExpression
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			public PowerOperator(ExcelDecimalExpression operand, ExcelDecimalExpression exponent)
			{
				// Exponentiation node, written with Excel's POWER function, so it never needs
				// precedence parentheses.
				this.operand = operand;
				this.exponent = exponent;
			}
			//--------------------------------------------------------------------------------------------------
			public override bool Equals(ExcelExpression other)
			{
				return this.Equals(other as PowerOperator);
			}

			public bool Equals(PowerOperator other)
			{
				return (ReferenceEquals(this, other)) ||
					   ((other != null) &&
						this.operand.Equals(other.operand) &&
						this.exponent.Equals(other.exponent));
			}

			protected override string GetFormulaCore()
			{
				return "POWER(" + this.operand.Formula + "," + this.exponent.Formula + ")";
			}

			protected override ExcelExpression ReduceCore(ReduceContext context)
			{
				var operand = context.Reduce(this.operand);
				var exponent = context.Reduce(this.exponent);

				if (ReferenceEquals(this.operand, operand) &&
					ReferenceEquals(this.exponent, exponent))
					return this;

				return new PowerOperator(operand, exponent);
			}

			internal override ExcelDecimalExpression ToConditional(ExcelBooleanExpression condition, ExcelDecimalExpression falseExpression)
			{
				// As with the binary operators, IF(c, POWER(a,b), POWER(a,d)) becomes POWER(a,
				// IF(c,b,d)), and a shared exponent is handled the same way.
				var powerOperator = falseExpression as PowerOperator;

				if (powerOperator != null)
				{
					if (this.operand.Equals(powerOperator.operand))
					{
						if (this.exponent.Equals(powerOperator.exponent))
							return this;

						return new PowerOperator(this.operand, this.exponent.ToConditional(condition, powerOperator.exponent));
					}
					else if (this.exponent.Equals(powerOperator.exponent))
					{
						return new PowerOperator(this.operand.ToConditional(condition, powerOperator.operand), this.exponent);
					}
				}

				return new ConditionalOperator(condition, this, falseExpression);
			}
			//--------------------------------------------------------------------------------------------------
			ExcelDecimalExpression operand;
			ExcelDecimalExpression exponent;
			//--------------------------------------------------------------------------------------------------
		}

		//==========================================================================================================
		sealed class RoundOperator : ExcelDecimalExpression
		//==========================================================================================================
		{
			//--------------------------------------------------------------------------------------------------
			public RoundOperator(ExcelDecimalExpression operand, ExcelIntegerExpression precision)
			{
				// Rounding node written as ROUND(operand, precision). The precision is an integer
				// expression that may itself be non-literal.
				this.operand = operand;
				this.precision = precision;
			}
			//--------------------------------------------------------------------------------------------------
			public override bool Equals(ExcelExpression other)
			{
				return this.Equals(other as RoundOperator);
			}

			public bool Equals(RoundOperator other)
			{
				return (ReferenceEquals(this, other)) ||
					   ((other != null) &&
						this.operand.Equals(other.operand) &&
						this.precision.Equals(other.precision));
			}

			protected override string GetFormulaCore()
			{
				return "ROUND(" + this.operand.Formula + "," + this.precision.Formula + ")";
			}

			protected override ExcelExpression ReduceCore(ReduceContext context)
			{
				var operand = context.Reduce(this.operand);
				var precision = context.Reduce(this.precision);

				if (ReferenceEquals(this.operand, operand) &&
					ReferenceEquals(this.precision, precision))
					return this;

				return new RoundOperator(operand, precision);
			}

			internal override ExcelDecimalExpression ToConditional(ExcelBooleanExpression condition, ExcelDecimalExpression falseExpression)
			{
				// Merges with another ROUND that shares its operand or its precision, nesting the
				// IF inside the one part that differs.
				var roundOperator = falseExpression as RoundOperator;

				if (roundOperator != null)
				{
					if (this.operand.Equals(roundOperator.operand))
					{
						if (this.precision.Equals(roundOperator.precision))
							return this;

						return new RoundOperator(this.operand, this.precision.ToConditional(condition, roundOperator.precision));
					}
					else if (this.precision.Equals(roundOperator.precision))
					{
						return new RoundOperator(this.operand.ToConditional(condition, roundOperator.operand), this.precision);
					}
				}

				return new ConditionalOperator(condition, this, falseExpression);
			}
			//--------------------------------------------------------------------------------------------------
			ExcelDecimalExpression operand;
			ExcelIntegerExpression precision;
			//--------------------------------------------------------------------------------------------------
		}
		#endregion

		//--------------------------------------------------------------------------------------------------------------
	}
	//======================================================================================================================
}
