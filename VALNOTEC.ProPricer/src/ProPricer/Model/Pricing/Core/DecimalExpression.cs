/*
 * Defines the floating-point branch of the numeric expression tree, whose values are doubles, plus
 * the node that truncates such a value to an integer and the literal constant node. Comparisons
 * against another numeric node first convert it with ToDecimal, then compare doubles, either
 * directly or through the Excel expression operators. Builder methods such as Plus or Round wrap
 * the receiver and argument in new operator or function nodes rather than computing anything.
 * Constant folding evaluates with a null context and stores the result in a DecimalConstant, which
 * keeps both the raw double and its Excel form.
 */
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using VALNOTEC.ProPricer.Model.Pricing.Excel;
using System.Reflection.Emit;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal abstract class DecimalExpression : NumericExpression
    {
        #region Core

        public abstract double Evaluate(PricingContext context);
        public abstract ExcelDecimalExpression Evaluate(ExcelPricingContext context);

        #endregion Core

        #region Extended

        /// <summary>
        /// Casts the optimizer's result back, so any OptimizeCore override in this branch must
        /// return a DecimalExpression.
        /// </summary>
        internal DecimalExpression Optimize()
        {
            return (DecimalExpression)this.OptimizeCore();
        }

        /// <summary>
        /// A node that reads the context would receive null here; ToConstant uses this overload
        /// when folding constant subtrees.
        /// </summary>
        public double Evaluate()
        {
            return this.Evaluate((PricingContext)null);
        }

        public sealed override IntegerExpression ToInteger()
        {
            return new IntegerConverter(this);
        }

        public sealed override DecimalExpression ToDecimal()
        {
            return this;
        }

        /// <summary>
        /// When mixed with any other numeric node the decimal side wins: the other is converted to
        /// decimal, so an integer 3 becomes a DecimalConverter yielding 3.0.
        /// </summary>
        internal sealed override NumericExpression Extend(NumericExpression other)
        {
            return other.ToDecimal();
        }

        /// <summary>
        /// The other side is widened with ToDecimal before the doubles are compared, so 2.0 against
        /// integer 2 yields true.
        /// </summary>
        internal sealed override bool EvaluateEqual(PricingContext context, NumericExpression other)
        {
            return this.Evaluate(context) == other.ToDecimal().Evaluate(context);
        }

        internal sealed override bool EvaluateLess(PricingContext context, NumericExpression other)
        {
            return this.Evaluate(context) < other.ToDecimal().Evaluate(context);
        }

        internal sealed override ExcelBooleanExpression EvaluateEqual(ExcelPricingContext context, NumericExpression other)
        {
            return this.Evaluate(context).Equal(other.ToDecimal().Evaluate(context));
        }

        internal sealed override ExcelBooleanExpression EvaluateNotEqual(ExcelPricingContext context, NumericExpression other)
        {
            return this.Evaluate(context).NotEqual(other.ToDecimal().Evaluate(context));
        }

        internal sealed override ExcelBooleanExpression EvaluateLess(ExcelPricingContext context, NumericExpression other)
        {
            return this.Evaluate(context).Less(other.ToDecimal().Evaluate(context));
        }

        internal sealed override ExcelBooleanExpression EvaluateLessOrEqual(ExcelPricingContext context, NumericExpression other)
        {
            return this.Evaluate(context).LessOrEqual(other.ToDecimal().Evaluate(context));
        }

        internal sealed override ExcelBooleanExpression EvaluateGreater(ExcelPricingContext context, NumericExpression other)
        {
            return this.Evaluate(context).Greater(other.ToDecimal().Evaluate(context));
        }

        internal sealed override ExcelBooleanExpression EvaluateGreaterOrEqual(ExcelPricingContext context, NumericExpression other)
        {
            return this.Evaluate(context).GreaterOrEqual(other.ToDecimal().Evaluate(context));
        }

        protected sealed override Expression ToConstant()
        {
            return new DecimalConstant(this.Evaluate());
        }

        /// <summary>
        /// Always builds a Negation node, whereas NegateCore below can be overridden to fold, as
        /// DecimalConstant does.
        /// </summary>
        public DecimalExpression Negate()
        {
            return new DecimalOperator.Negation(this);
        }

        public DecimalExpression Plus(DecimalExpression value)
        {
            return new DecimalOperator.Addition(this, value);
        }

        public DecimalExpression Minus(DecimalExpression value)
        {
            return new DecimalOperator.Subtraction(this, value);
        }

        public DecimalExpression Multiply(DecimalExpression value)
        {
            return new DecimalOperator.Multiplication(this, value);
        }

        public DecimalExpression Divide(DecimalExpression value)
        {
            return new DecimalOperator.Division(this, value);
        }

        /// <summary>
        /// PowerOperator builds an Exponentiation operator node while Power builds a PowFunction
        /// call node, giving distinct tree shapes for the same operands.
        /// </summary>
        public DecimalExpression PowerOperator(DecimalExpression exponent)
        {
            return new DecimalOperator.Exponentiation(this, exponent);
        }

        public DecimalExpression Power(DecimalExpression exponent)
        {
            return new DecimalFunction.PowFunction(this, exponent);
        }

        public DecimalExpression Round(IntegerExpression precision)
        {
            return new DecimalFunction.RoundFunction(this, precision);
        }

        #endregion Extended

        /// <summary>
        /// Default negation wraps the node in a Negation; overrides may return a folded result
        /// instead.
        /// </summary>
        internal virtual DecimalExpression NegateCore()
        {
            return this.Negate();
        }

        /// <summary>
        /// Converts a decimal node to an integer by truncation toward zero, both in the interpreter
        /// ((int) cast) and in IL (conv.i4): 2.7 gives 2 and -2.7 gives -2.
        /// </summary>
        internal sealed class IntegerConverter : IntegerExpression
        {
            public DecimalExpression Source;

            public IntegerConverter(DecimalExpression source)
            {
                this.Source = source;
            }

            public override bool IsConstant()
            {
                return this.Source.IsConstant();
            }

            protected override bool EqualsCore(Expression other)
            {
                return this.Source.Equals(((IntegerConverter)other).Source);
            }

            protected override Expression OptimizeCore()
            {
                // Optimize by ref replaces Source with its optimized form before the base
                // optimizer sees this node.
                Expression.Optimize(ref this.Source);
                return base.OptimizeCore();
            }

            public override int Evaluate(PricingContext context)
            {
                return (int)this.Source.Evaluate(context);
            }

            public override ExcelIntegerExpression Evaluate(ExcelPricingContext context)
            {
                // The Excel path converts through ExcelDecimalExpression.ToInteger rather than a
                // C# cast.
                return this.Source.Evaluate(context).ToInteger();
            }

            internal override void Emit(CodeGenerator generator)
            {
                this.Source.Emit(generator);
                generator.Emit(OpCodes.Conv_I4);
            }

            public override void Accept(CodeNodeVisitor visitor)
            {
                visitor.Visit(this);
            }

            public override string ToString()
            {
                return "((int)" + this.Source + ")";
            }
        }
    }

    /// <summary>
    /// Literal double that also carries a precomputed Excel form, so Excel evaluation returns the
    /// same instance each time.
    /// </summary>
    internal sealed class DecimalConstant : DecimalExpression
    {
        public readonly double Value;
        public readonly ExcelDecimalExpression ExcelValue;
        public static readonly DecimalConstant Zero = new DecimalConstant(0);
        public static readonly DecimalConstant One = new DecimalConstant(1);

        public DecimalConstant(double value)
        {
            // Assigns Value, then converts the same double implicitly to its Excel form.
            this.ExcelValue = (Value = value);
        }

        public override bool IsConstant()
        {
            return true;
        }

        protected override bool EqualsCore(Expression other)
        {
            // Plain double equality: a NaN constant never equals another NaN constant, while 0.0
            // and -0.0 compare equal.
            return this.Value == ((DecimalConstant)other).Value;
        }

        protected override Expression OptimizeCore()
        {
            return this;
        }

        internal override DecimalExpression NegateCore()
        {
            // Folds negation: the implicit conversion turns -Value into a new constant, so 3.5
            // becomes a -3.5 literal with no Negation node.
            return (DecimalConstant)(-this.Value);
        }

        public override double Evaluate(PricingContext context)
        {
            return this.Value;
        }

        public override ExcelDecimalExpression Evaluate(ExcelPricingContext context)
        {
            return this.ExcelValue;
        }

        internal override void Emit(CodeGenerator generator)
        {
            generator.Emit(OpCodes.Ldc_R8, this.Value);
        }

        public override void Accept(CodeNodeVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override string ToString()
        {
            // Formats with the current culture, so 1.5 may print as 1,5.
            return this.Value.ToString();
        }

        /// <summary>
        /// Each conversion allocates a new constant; Zero and One are not reused for 0 or 1.
        /// </summary>
        public static implicit operator DecimalConstant(double value)
        {
            return new DecimalConstant(value);
        }

        /// <summary>
        /// Reads Value, so converting a null constant throws NullReferenceException.
        /// </summary>
        public static implicit operator double(DecimalConstant value)
        {
            return value.Value;
        }
    }
}
