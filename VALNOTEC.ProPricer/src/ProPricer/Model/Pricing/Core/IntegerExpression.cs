/*
 * Defines the whole-number branch of the numeric expression tree, its node that widens an integer
 * to a double, and the literal integer constant. Comparisons convert the other operand with
 * ToInteger and compare ints, in plain code or via the Excel expression operators. Constant
 * folding evaluates with a null context into an IntegerConstant, which keeps the int and its
 * precomputed Excel form. The structure mirrors the decimal branch, except that Extend leaves the
 * other operand untouched.
 */
using VALNOTEC.ProPricer.Model.Pricing.Excel;
using System.Reflection.Emit;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal abstract class IntegerExpression : NumericExpression
    {
        #region Core

        public abstract int Evaluate(PricingContext context);
        public abstract ExcelIntegerExpression Evaluate(ExcelPricingContext context);

        #endregion Core

        #region Extended

        /// <summary>
        /// The optimizer result is cast back, so OptimizeCore overrides in this branch must keep
        /// returning an IntegerExpression.
        /// </summary>
        internal IntegerExpression Optimize()
        {
            return (IntegerExpression)this.OptimizeCore();
        }

        public int Evaluate()
        {
            return this.Evaluate((PricingContext)null);
        }

        public sealed override IntegerExpression ToInteger()
        {
            return this;
        }

        public sealed override DecimalExpression ToDecimal()
        {
            return new DecimalConverter(this);
        }

        /// <summary>
        /// Returns the other operand unchanged rather than converting it, unlike the decimal
        /// branch, which turns the other side into a decimal.
        /// </summary>
        internal sealed override NumericExpression Extend(NumericExpression other)
        {
            return other;
        }

        /// <summary>
        /// The other side goes through ToInteger, which truncates a decimal: integer 2 against
        /// decimal 2.7 compares 2 with 2 and yields true.
        /// </summary>
        internal sealed override bool EvaluateEqual(PricingContext context, NumericExpression other)
        {
            return this.Evaluate(context) == other.ToInteger().Evaluate(context);
        }

        internal sealed override bool EvaluateLess(PricingContext context, NumericExpression other)
        {
            return this.Evaluate(context) < other.ToInteger().Evaluate(context);
        }

        internal sealed override ExcelBooleanExpression EvaluateEqual(ExcelPricingContext context, NumericExpression other)
        {
            return this.Evaluate(context).Equal(other.ToInteger().Evaluate(context));
        }

        internal sealed override ExcelBooleanExpression EvaluateNotEqual(ExcelPricingContext context, NumericExpression other)
        {
            return this.Evaluate(context).NotEqual(other.ToInteger().Evaluate(context));
        }

        internal sealed override ExcelBooleanExpression EvaluateLess(ExcelPricingContext context, NumericExpression other)
        {
            return this.Evaluate(context).Less(other.ToInteger().Evaluate(context));
        }

        internal sealed override ExcelBooleanExpression EvaluateLessOrEqual(ExcelPricingContext context, NumericExpression other)
        {
            return this.Evaluate(context).LessOrEqual(other.ToInteger().Evaluate(context));
        }

        internal sealed override ExcelBooleanExpression EvaluateGreater(ExcelPricingContext context, NumericExpression other)
        {
            return this.Evaluate(context).Greater(other.ToInteger().Evaluate(context));
        }

        internal sealed override ExcelBooleanExpression EvaluateGreaterOrEqual(ExcelPricingContext context, NumericExpression other)
        {
            return this.Evaluate(context).GreaterOrEqual(other.ToInteger().Evaluate(context));
        }

        /// <summary>
        /// Evaluates with a null context; the resulting literal replaces the subtree.
        /// </summary>
        protected sealed override Expression ToConstant()
        {
            return new IntegerConstant(this.Evaluate());
        }

        #endregion Extended

        /// <summary>
        /// Widens an integer node to a double; every int fits exactly in a double, so 7 becomes 7.0
        /// both in the interpreter and via conv.r8 in IL.
        /// </summary>
        internal sealed class DecimalConverter : DecimalExpression
        {
            public IntegerExpression Source;

            public DecimalConverter(IntegerExpression source)
            {
                this.Source = source;
            }

            public override bool IsConstant()
            {
                return this.Source.IsConstant();
            }

            protected override bool EqualsCore(Expression other)
            {
                return this.Source.Equals(((DecimalConverter)other).Source);
            }

            protected override Expression OptimizeCore()
            {
                // Replaces Source by ref with its optimized form before the base optimizer runs.
                Expression.Optimize(ref this.Source);
                return base.OptimizeCore();
            }

            public override double Evaluate(PricingContext context)
            {
                return this.Source.Evaluate(context);
            }

            public override ExcelDecimalExpression Evaluate(ExcelPricingContext context)
            {
                // The Excel path uses ExcelIntegerExpression.ToDecimal rather than a numeric cast.
                return this.Source.Evaluate(context).ToDecimal();
            }

            internal override void Emit(CodeGenerator generator)
            {
                this.Source.Emit(generator);
                generator.Emit(OpCodes.Conv_R8);
            }

            public override void Accept(CodeNodeVisitor visitor)
            {
                visitor.Visit(this);
            }

            public override string ToString()
            {
                return "((double)" + this.Source.ToString() + ")";
            }
        }
    }

    /// <summary>
    /// Literal int that also carries a ready Excel form, returned as is by Excel evaluation.
    /// </summary>
    internal sealed class IntegerConstant : IntegerExpression
    {
        public readonly int Value;
        public readonly ExcelIntegerExpression ExcelValue;
        public static readonly IntegerConstant Zero = new IntegerConstant(0);
        public static readonly IntegerConstant One = new IntegerConstant(1);

        public IntegerConstant(int value)
        {
            // Sets Value, then implicitly converts the same int to its Excel form.
            this.ExcelValue = (Value = value);
        }

        public override bool IsConstant()
        {
            return true;
        }

        protected override bool EqualsCore(Expression other)
        {
            return this.Value == ((IntegerConstant)other).Value;
        }

        protected override Expression OptimizeCore()
        {
            return this;
        }

        public override int Evaluate(PricingContext context)
        {
            return this.Value;
        }

        public override ExcelIntegerExpression Evaluate(ExcelPricingContext context)
        {
            return this.ExcelValue;
        }

        internal override void Emit(CodeGenerator generator)
        {
            // CodeGenerator's Emit_Ldc_I4 helper pushes the literal as an int32.
            generator.Emit_Ldc_I4(this.Value);
        }

        public override void Accept(CodeNodeVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        /// <summary>
        /// Allocates a new constant on each conversion; Zero and One are not reused.
        /// </summary>
        public static implicit operator IntegerConstant(int value)
        {
            return new IntegerConstant(value);
        }

        /// <summary>
        /// Reads Value, so converting a null constant throws NullReferenceException.
        /// </summary>
        public static implicit operator int(IntegerConstant value)
        {
            return value.Value;
        }
    }
}
