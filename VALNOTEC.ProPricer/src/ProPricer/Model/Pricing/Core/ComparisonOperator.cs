/*
 * Defines comparison nodes for the pricing expression tree: a generic base holding two operands of
 * one expression kind, and text equality and inequality built on it. Each node can be interpreted
 * against a PricingContext, evaluated into an Excel boolean form, or compiled to IL through a
 * CodeGenerator. For IL, the base asks a subclass for an equivalent node to emit in its place.
 * Text Equal emits its own call to the shared AreEqual helper, while NotEqual hands emission to an
 * inverted Equal. Optimization rewrites both operands in place before the base optimizer runs.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Model.Pricing.Core;
using VALNOTEC.ProPricer.Model.Pricing.Excel;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Reflection.Emit;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    #region abstract class ComparisonOperator<TExpression>

    /// <summary>
    /// Base for comparisons whose two operands share the expression kind TExpression; the explicit
    /// IBinaryOperator members expose them to visitors as plain Expression values.
    /// </summary>
    internal abstract class ComparisonOperator<TExpression> : BooleanExpression, IBinaryOperator
        where TExpression : Expression
    {
        public OperatorInfo Info { get; private set; }

        public TExpression FirstOperand;
        public TExpression SecondOperand;

        protected ComparisonOperator(OperatorInfo info, TExpression firstOperand, TExpression secondOperand)
        {
            // Extend runs before any field is assigned, so an override sees only its parameters;
            // it may replace either operand through the ref arguments, and the replaced values are
            // what get stored.
            this.Extend(ref firstOperand, ref secondOperand);
            this.Info = info;
            this.FirstOperand = firstOperand;
            this.SecondOperand = secondOperand;
        }

        protected virtual void Extend(ref TExpression firstOperand, ref TExpression secondOperand)
        {
        }

        public sealed override bool IsConstant()
        {
            return this.FirstOperand.IsConstant() && this.SecondOperand.IsConstant();
        }

        /// <summary>
        /// The cast assumes other is the same comparison type, or it throws InvalidCastException;
        /// operands are compared pairwise in order, so (a == b) does not equal (b == a) here.
        /// </summary>
        protected sealed override bool EqualsCore(Expression other)
        {
            var otherComparison = (ComparisonOperator<TExpression>)other;
            return this.FirstOperand.Equals(otherComparison.FirstOperand) && this.SecondOperand.Equals(otherComparison.SecondOperand);
        }

        protected sealed override Expression OptimizeCore()
        {
            // Each Optimize result is cast back to TExpression, so an operand's optimizer must
            // return the same expression kind or the cast throws.
            this.FirstOperand = (TExpression)this.FirstOperand.Optimize();
            this.SecondOperand = (TExpression)this.SecondOperand.Optimize();
            return base.OptimizeCore();
        }

        public override string ToString()
        {
            return "(" + this.FirstOperand + " " + this.GetOperatorString() + " " + this.SecondOperand + ")";
        }

        #region Emit

        /// <summary>
        /// Info.Text by default; subclasses may return their own symbol for ToString, so Equal
        /// prints as (a == b).
        /// </summary>
        protected virtual string GetOperatorString()
        {
            return this.Info.Text;
        }

        protected void EmitOperands(CodeGenerator generator)
        {
            this.FirstOperand.Emit(generator);
            this.SecondOperand.Emit(generator);
        }

        internal override void Emit(CodeGenerator generator)
        {
            GetEmitDelegator().Emit(generator);
        }

        internal override void EmitBrFalse(CodeGenerator generator, Label location)
        {
            GetEmitDelegator().EmitBrFalse(generator, location);
        }

        internal override void EmitBrTrue(CodeGenerator generator, Label location)
        {
            GetEmitDelegator().EmitBrTrue(generator, location);
        }

        /// <summary>
        /// Base Emit, EmitBrFalse and EmitBrTrue all route through this node, so a subclass that
        /// overrides neither this nor those methods throws NotSupportedException when compiled.
        /// </summary>
        protected virtual BooleanExpression GetEmitDelegator()
        {
            throw new NotSupportedException();
        }

        #endregion Emit

        public sealed override void Accept(CodeNodeVisitor visitor)
        {
            visitor.Visit((IBinaryOperator)this);
        }

        #region IBinaryOperator Members

        /// <summary>
        /// Hidden from the debugger so the operands aren't shown twice next to the public fields.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Expression IBinaryOperator.FirstOperand { get { return this.FirstOperand; } }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        Expression IBinaryOperator.SecondOperand { get { return this.SecondOperand; } }

        #endregion IBinaryOperator Members
    }

    #endregion abstract class ComparisonOperator<TExpression>

    #region abstract class TextComparison

    internal abstract class TextComparison : ComparisonOperator<TextExpression>
    {
        protected TextComparison(OperatorInfo info, TextExpression firstOperand, TextExpression secondOperand)
            : base(info, firstOperand, secondOperand)
        {
        }

        /// <summary>
        /// Text equality shared by both interpreters and by emitted IL: the same reference is
        /// equal; when x is null or empty by TextUtils.IsNullOrEmpty the answer is whether y is
        /// too; otherwise an ordinal, case-insensitive match, so "abc" and "ABC" are equal.
        /// </summary>
        static bool AreEqual(string x, string y)
        {
            if (ReferenceEquals(x, y))
                return true;
            if (TextUtils.IsNullOrEmpty(x))
                return TextUtils.IsNullOrEmpty(y);
            return x.Equals(y, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Looked up by name with non-public static flags, so renaming AreEqual or changing its
        /// visibility leaves this null and breaks the emitted calls.
        /// </summary>
        protected static readonly MethodInfo AreEqualMethod = typeof(TextComparison).GetMethod("AreEqual", BindingFlags.NonPublic | BindingFlags.Static);

        #region class TextComparison.Equal

        internal sealed class Equal : TextComparison
        {
            public Equal(TextExpression firstOperand, TextExpression secondOperand)
                : base(Formula.Operators.Equal, firstOperand, secondOperand)
            {
            }

            /// <summary>
            /// Inverting an equality gives a NotEqual over the same operands.
            /// </summary>
            internal override BooleanExpression InvertCore()
            {
                return this.FirstOperand.NotEqual(SecondOperand);
            }

            public override bool Evaluate(PricingContext context)
            {
                return AreEqual(this.FirstOperand.Evaluate(context), this.SecondOperand.Evaluate(context));
            }

            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context)
            {
                return AreEqual(this.FirstOperand.Evaluate(context), this.SecondOperand.Evaluate(context));
            }

            /// <summary>
            /// Pushes both strings and calls AreEqual, leaving one bool on the stack; EmitBrFalse
            /// and EmitBrTrue below branch on that value instead of taking the base delegate route.
            /// </summary>
            internal override void Emit(CodeGenerator generator)
            {
                this.EmitOperands(generator);
                generator.Emit_Call(AreEqualMethod);
            }

            internal override void EmitBrFalse(CodeGenerator generator, Label location)
            {
                this.Emit(generator);
                generator.Emit(OpCodes.Brfalse, location);
            }
            internal override void EmitBrTrue(CodeGenerator generator, Label location)
            {
                this.Emit(generator);
                generator.Emit(OpCodes.Brtrue, location);
            }

            protected override string GetOperatorString()
            {
                return "==";
            }
        }

        #endregion class TextComparison.Equal

        #region class TextComparison.NotEqual

        internal sealed class NotEqual : TextComparison
        {
            public NotEqual(TextExpression firstOperand, TextExpression secondOperand)
                : base(Formula.Operators.NotEqual, firstOperand, secondOperand)
            {
            }

            internal override BooleanExpression InvertCore()
            {
                return this.FirstOperand.Equal(SecondOperand);
            }

            public override bool Evaluate(PricingContext context)
            {
                return !AreEqual(this.FirstOperand.Evaluate(context), this.SecondOperand.Evaluate(context));
            }

            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context)
            {
                return !AreEqual(this.FirstOperand.Evaluate(context), this.SecondOperand.Evaluate(context));
            }

            /// <summary>
            /// No IL of its own: emission goes through an Equal over the same operands, inverted,
            /// matching the negated AreEqual used by both Evaluate overloads.
            /// </summary>
            protected override BooleanExpression GetEmitDelegator()
            {
                return this.FirstOperand.Equal(SecondOperand).Invert();
            }

            protected override string GetOperatorString()
            {
                return "!=";
            }
        }

        #endregion class TextComparison.NotEqual
    }

    #endregion abstract class TextComparison
}
