/*
 * Defines the expression hierarchy: a base Expression with type conversion, structural equality
 * and constant folding, plus the boolean and text expression families with their shared constants.
 * Optimize dispatches to OptimizeCore. By default OptimizeCore replaces a subtree that reports
 * IsConstant with a constant node produced by evaluating it. Constant evaluation passes a null
 * context, so anything that reports IsConstant must be able to evaluate without a context. Builder
 * methods such as Equal or And create new nodes without folding them; folding happens only when
 * Optimize runs.
 */
using System.Reflection.Emit;
using VALNOTEC.ProPricer.Model.Pricing.Excel;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
	internal abstract class Expression : CodeNode, System.IEquatable<Expression>
	{
		public abstract BooleanExpression ToBoolean();
		public abstract NumericExpression ToNumeric();
		public abstract bool IsConstant();
		protected abstract bool EqualsCore(Expression other);
		protected abstract Expression ToConstant();

		/// <summary>
		/// Text conversion is refused by default; TextExpression overrides this to return itself.
		/// </summary>
		public virtual TextExpression ToText()
		{
			throw InvalidOperationException();
		}

		public bool Equals(Expression other)
		{
			// The exact runtime-type check runs before EqualsCore, so every EqualsCore override
			// can cast other to its own type without testing it.
			return ReferenceEquals(this, other) ||
				other != null && GetType() == other.GetType() && EqualsCore(other);
		}

		internal Expression Optimize()
		{
			return OptimizeCore();
		}

		protected virtual Expression OptimizeCore()
		{
			// Example: a node whose IsConstant is true is replaced by its evaluated constant, and
			// any other node is returned unchanged. Overrides optimize their children first, then
			// call this.
			return IsConstant() ? ToConstant() : this;
		}

		/// <summary>
		/// These ref overloads let a node replace its own child field with the optimized result in
		/// one call. A separate overload exists for each static type because a ref argument's type
		/// must match exactly.
		/// </summary>
		internal static void Optimize(ref BooleanExpression expression)
		{
			expression = expression.Optimize();
		}

		internal static void Optimize(ref TextExpression expression)
		{
			expression = expression.Optimize();
		}

		internal static void Optimize(ref NumericExpression expression)
		{
			expression = expression.Optimize();
		}

		internal static void Optimize(ref IntegerExpression expression)
		{
			expression = expression.Optimize();
		}

		internal static void Optimize(ref DecimalExpression expression)
		{
			expression = expression.Optimize();
		}

		/// <summary>
		/// Returns the exception instead of throwing it, so callers write throw
		/// InvalidOperationException() and the compiler still sees the throw.
		/// </summary>
		protected static System.InvalidOperationException InvalidOperationException()
		{
			return new System.InvalidOperationException();
		}
	}

	internal abstract class BooleanExpression : Expression
	{
		public abstract bool Evaluate(PricingContext context);
		public abstract ExcelBooleanExpression Evaluate(ExcelPricingContext context);
		/// <summary>
		/// Emits a jump to location taken when the condition is false (EmitBrFalse) or true
		/// (EmitBrTrue). IfStatement.Emit uses these instead of pushing a value and testing it.
		/// </summary>
		internal abstract void EmitBrFalse(CodeGenerator generator, Label location);
		internal abstract void EmitBrTrue(CodeGenerator generator, Label location);

		internal new BooleanExpression Optimize()
		{
			return (BooleanExpression)OptimizeCore();
		}

		public bool Evaluate()
		{
			// Evaluates with no context, which is valid only for constant subtrees; ToConstant
			// relies on this.
			return Evaluate((PricingContext)null);
		}

		public sealed override BooleanExpression ToBoolean()
		{
			return this;
		}

		public sealed override NumericExpression ToNumeric()
		{
			// Booleans become numbers through IntegerConverter, with true mapping to 1 and false
			// to 0.
			return new IntegerConverter(this);
		}

		protected sealed override Expression ToConstant()
		{
			// The implicit bool-to-BooleanConstant conversion returns the shared True or False
			// instance, so folding never allocates.
			return (BooleanConstant)Evaluate();
		}

		public BooleanExpression Equal(BooleanExpression value)
		{
			return new BooleanComparison.Equal(this, value);
		}

		public BooleanExpression NotEqual(BooleanExpression value)
		{
			return new BooleanComparison.NotEqual(this, value);
		}

		public BooleanExpression Invert()
		{
			return new LogicalOperator.Not(this);
		}

		public BooleanExpression And(BooleanExpression value)
		{
			return new LogicalOperator.And(this, value);
		}

		public BooleanExpression Or(BooleanExpression value)
		{
			return new LogicalOperator.Or(this, value);
		}

		/// <summary>
		/// Default inversion wraps the expression in a Not node. BooleanConstant overrides this to
		/// flip its value directly.
		/// </summary>
		internal virtual BooleanExpression InvertCore()
		{
			return Invert();
		}

		internal sealed class IntegerConverter : IntegerExpression
		{
			public BooleanExpression Source;

			public IntegerConverter(BooleanExpression source)
			{
				Source = source;
			}

			public override bool IsConstant()
			{
				return Source.IsConstant();
			}

			protected override bool EqualsCore(Expression other)
			{
				return Source.Equals(((IntegerConverter)other).Source);
			}

			/// <summary>
			/// Source is optimized first, so if it folds to a constant, base.OptimizeCore sees
			/// IsConstant true and folds the whole converter.
			/// </summary>
			protected override Expression OptimizeCore()
			{
				Optimize(ref Source);
				return base.OptimizeCore();
			}

			public override int Evaluate(PricingContext context)
			{
				return Source.Evaluate(context) ? 1 : 0;
			}

			public override ExcelIntegerExpression Evaluate(ExcelPricingContext context)
			{
				return Source.Evaluate(context).ToInteger();
			}

			/// <summary>
			/// No conversion opcode is needed, because a boolean on the IL stack is already an
			/// int32 0 or 1, as BooleanConstant.Emit shows.
			/// </summary>
			internal override void Emit(CodeGenerator generator)
			{
				Source.Emit(generator);
			}

			public override void Accept(CodeNodeVisitor visitor)
			{
				visitor.Visit(this);
			}

			public override string ToString()
			{
				return "(" + Source.ToString() + " ? 1 : 0)";
			}
		}
	}

	internal sealed class BooleanConstant : BooleanExpression
	{
		public readonly bool Value;
		private BooleanConstant(bool value) { Value = value; }
		public override bool IsConstant() { return true; }
		/// <summary>
		/// Constants always go through the shared True and False instances, so different
		/// references here hold different values.
		/// </summary>
		protected override bool EqualsCore(Expression other) { return Value == ((BooleanConstant)other).Value; }

		/// <summary>
		/// Already a constant, so folding returns the same instance.
		/// </summary>
		protected override Expression OptimizeCore()
		{
			return this;
		}

		internal override BooleanExpression InvertCore()
		{
			// Goes through the implicit conversion, so the result is the shared instance holding
			// the opposite value.
			return (BooleanConstant)!Value;
		}

		public override bool Evaluate(PricingContext context)
		{
			return Value;
		}

		public override ExcelBooleanExpression Evaluate(ExcelPricingContext context)
		{
			return Value;
		}

		internal override void Emit(CodeGenerator generator)
		{
			generator.Emit(Value ? OpCodes.Ldc_I4_1 : OpCodes.Ldc_I4_0);
		}

		internal override void EmitBrFalse(CodeGenerator generator, Label location)
		{
			// With a constant condition the branch is known at compile time. A false constant
			// emits an unconditional jump, and a true constant emits nothing, leaving no stack
			// traffic either way.
			if (!Value)
				generator.Emit(OpCodes.Br, location);
		}

		internal override void EmitBrTrue(CodeGenerator generator, Label location)
		{
			if (Value)
				generator.Emit(OpCodes.Br, location);
		}

		public override void Accept(CodeNodeVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override string ToString()
		{
			return Value ? "true" : "false";
		}

		/// <summary>
		/// The constructor is private, so every BooleanConstant reached through this conversion is
		/// one of the two shared instances.
		/// </summary>
		public static implicit operator BooleanConstant(bool value)
		{
			return value ? True : False;
		}

		public static implicit operator bool(BooleanConstant value)
		{
			return value.Value;
		}

		public static readonly BooleanConstant False = new BooleanConstant(false);
		public static readonly BooleanConstant True = new BooleanConstant(true);
	}

	internal abstract class TextExpression : Expression
	{
		/// <summary>
		/// Takes the base context type, so text can be evaluated the same way from any pricing
		/// context.
		/// </summary>
		public abstract string Evaluate(PricingContextBase context);

		internal new TextExpression Optimize()
		{
			return (TextExpression)OptimizeCore();
		}

		public string Evaluate()
		{
			return Evaluate(null);
		}

		public sealed override TextExpression ToText()
		{
			return this;
		}

		/// <summary>
		/// Text has no boolean or numeric form; asking for one throws.
		/// </summary>
		public sealed override BooleanExpression ToBoolean()
		{
			throw InvalidOperationException();
		}

		public sealed override NumericExpression ToNumeric()
		{
			throw InvalidOperationException();
		}

		protected sealed override Expression ToConstant()
		{
			// The result of the null-context evaluation passes through the implicit conversion, so
			// a null or empty result becomes TextConstant.Empty.
			return (TextConstant)Evaluate();
		}

		public BooleanExpression Equal(TextExpression value)
		{
			return new TextComparison.Equal(this, value);
		}

		public BooleanExpression NotEqual(TextExpression value)
		{
			return new TextComparison.NotEqual(this, value);
		}
	}

	internal sealed class TextConstant : TextExpression
	{
		public readonly string Value;
		private TextConstant(string value) { Value = value; }
		public override bool IsConstant() { return true; }
		/// <summary>
		/// string.Equals compares by value and treats two nulls as equal.
		/// </summary>
		protected override bool EqualsCore(Expression other) { return string.Equals(Value, ((TextConstant)other).Value); }

		protected override Expression OptimizeCore()
		{
			return this;
		}

		public override string Evaluate(PricingContextBase context)
		{
			return Value;
		}

		internal override void Emit(CodeGenerator generator)
		{
			generator.Emit(OpCodes.Ldstr, Value);
		}

		public override void Accept(CodeNodeVisitor visitor)
		{
			visitor.Visit(this);
		}

		public override string ToString()
		{
			return "\"" + Value + "\"";
		}

		public static implicit operator TextConstant(string value)
		{
			// Both null and "" map to the shared Empty instance, whose Value is string.Empty. With
			// the private constructor, this means Value is never null.
			return string.IsNullOrEmpty(value) ? Empty : new TextConstant(value);
		}

		public static implicit operator string(TextConstant value)
		{
			return value.Value;
		}

		public static readonly TextConstant Empty = new TextConstant(string.Empty);
	}
}
