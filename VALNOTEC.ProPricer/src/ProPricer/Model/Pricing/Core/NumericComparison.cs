/*
 * Implements the six numeric comparison nodes, each producing a boolean from two numeric operands.
 * Only Equal and Less evaluate and emit IL directly. The other four are written in terms of them:
 * Greater swaps the operands of Less, and NotEqual, GreaterOrEqual and LessOrEqual invert Equal or
 * Less. GetEmitDelegator returns that rewritten expression for code generation. InvertCore gives
 * each comparison its logical opposite, so a negated comparison becomes a single comparison node.
 */
using VALNOTEC.ProPricer.Model.Pricing.Excel;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using System.Reflection.Emit;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    #region NumericComparison

    internal abstract class NumericComparison : ComparisonOperator<NumericExpression>
    {
        protected NumericComparison(OperatorInfo info, NumericExpression firstOperand, NumericExpression secondOperand) : base(info, firstOperand, secondOperand) { }

        /// <summary>
        /// The second operand is adjusted against the first one, and then the first is adjusted
        /// against the already-updated second one. Reversing these two steps would pass the
        /// original second operand into the first call.
        /// </summary>
        protected override void Extend(ref NumericExpression firstOperand, ref NumericExpression secondOperand)
        {
            secondOperand = firstOperand.Extend(secondOperand);
            firstOperand = secondOperand.Extend(firstOperand);
        }

        internal sealed class Equal : NumericComparison
        {
            public Equal(NumericExpression firstOperand, NumericExpression secondOperand) : base(Operators.Equal, firstOperand, secondOperand) { }

            internal override BooleanExpression InvertCore() { return FirstOperand.NotEqual(SecondOperand); }

            /// <summary>
            /// EvaluateEqual does the comparison on the operand side, so the numeric kind of the
            /// operands decides how equality is computed.
            /// </summary>
            public override bool Evaluate(PricingContext context) { return FirstOperand.EvaluateEqual(context, SecondOperand); }

            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context) { return FirstOperand.EvaluateEqual(context, SecondOperand); }

            internal override void Emit(CodeGenerator generator)
            {
                EmitOperands(generator);
                // Ceq leaves 1 on the stack when the two pushed values are equal and 0 otherwise.
                generator.Emit(OpCodes.Ceq);
            }

            internal override void EmitBrFalse(CodeGenerator generator, Label location)
            {
                EmitOperands(generator);
                // Bne_Un jumps to location when the values differ, which is when this comparison
                // is false.
                generator.Emit(OpCodes.Bne_Un, location);
            }

            internal override void EmitBrTrue(CodeGenerator generator, Label location)
            {
                EmitOperands(generator);
                generator.Emit(OpCodes.Beq, location);
            }

            protected override string GetOperatorString() { return "=="; }
        }

        internal sealed class NotEqual : NumericComparison
        {
            public NotEqual(NumericExpression firstOperand, NumericExpression secondOperand) : base(Operators.NotEqual, firstOperand, secondOperand) { }

            internal override BooleanExpression InvertCore() { return FirstOperand.Equal(SecondOperand); }

            /// <summary>
            /// Direct evaluation negates Equal, while the Excel path calls its own
            /// EvaluateNotEqual.
            /// </summary>
            public override bool Evaluate(PricingContext context) { return !FirstOperand.EvaluateEqual(context, SecondOperand); }

            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context) { return FirstOperand.EvaluateNotEqual(context, SecondOperand); }

            /// <summary>
            /// Generated code for x != y is the code for x == y wrapped in Invert.
            /// </summary>
            protected override BooleanExpression GetEmitDelegator() { return FirstOperand.Equal(SecondOperand).Invert(); }

            protected override string GetOperatorString() { return "!="; }
        }

        internal sealed class Greater : NumericComparison
        {
            public Greater(NumericExpression firstOperand, NumericExpression secondOperand) : base(Operators.Greater, firstOperand, secondOperand) { }

            internal override BooleanExpression InvertCore() { return FirstOperand.LessOrEqual(SecondOperand); }

            /// <summary>
            /// Evaluates x &gt; y as y &lt; x, so only the Less logic is needed.
            /// </summary>
            public override bool Evaluate(PricingContext context) { return SecondOperand.EvaluateLess(context, FirstOperand); }

            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context) { return FirstOperand.EvaluateGreater(context, SecondOperand); }

            /// <summary>
            /// Emission uses the same swap: y &lt; x.
            /// </summary>
            protected override BooleanExpression GetEmitDelegator() { return SecondOperand.Less(FirstOperand); }
        }

        internal sealed class GreaterOrEqual : NumericComparison
        {
            public GreaterOrEqual(NumericExpression firstOperand, NumericExpression secondOperand) : base(Operators.GreaterOrEqual, firstOperand, secondOperand) { }

            internal override BooleanExpression InvertCore() { return FirstOperand.Less(SecondOperand); }

            /// <summary>
            /// x &gt;= y is evaluated as not (x &lt; y).
            /// </summary>
            public override bool Evaluate(PricingContext context) { return !FirstOperand.EvaluateLess(context, SecondOperand); }

            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context) { return FirstOperand.EvaluateGreaterOrEqual(context, SecondOperand); }

            protected override BooleanExpression GetEmitDelegator() { return FirstOperand.Less(SecondOperand).Invert(); }
        }

        internal sealed class Less : NumericComparison
        {
            public Less(NumericExpression firstOperand, NumericExpression secondOperand) : base(Operators.Less, firstOperand, secondOperand) { }

            /// <summary>
            /// The inverse of x &lt; y is x &gt;= y, built through GreateOrEqual.
            /// </summary>
            internal override BooleanExpression InvertCore() { return FirstOperand.GreateOrEqual(SecondOperand); }

            public override bool Evaluate(PricingContext context) { return FirstOperand.EvaluateLess(context, SecondOperand); }

            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context) { return FirstOperand.EvaluateLess(context, SecondOperand); }

            internal override void Emit(CodeGenerator generator)
            {
                EmitOperands(generator);
                // Clt leaves 1 when the first pushed value is below the second.
                generator.Emit(OpCodes.Clt);
            }

            internal override void EmitBrFalse(CodeGenerator generator, Label location)
            {
                EmitOperands(generator);
                // Bge jumps when the first value is at least the second, which is when x < y is
                // false.
                generator.Emit(OpCodes.Bge, location);
            }

            internal override void EmitBrTrue(CodeGenerator generator, Label location)
            {
                EmitOperands(generator);
                generator.Emit(OpCodes.Blt, location);
            }
        }

        internal sealed class LessOrEqual : NumericComparison
        {
            public LessOrEqual(NumericExpression firstOperand, NumericExpression secondOperand) : base(Operators.LessOrEqual, firstOperand, secondOperand) { }

            internal override BooleanExpression InvertCore() { return FirstOperand.Greater(SecondOperand); }

            /// <summary>
            /// x &lt;= y is evaluated as not (y &lt; x). For example, 3 &lt;= 3 gives not (3 &lt;
            /// 3), which is true.
            /// </summary>
            public override bool Evaluate(PricingContext context) { return !SecondOperand.EvaluateLess(context, FirstOperand); }

            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context) { return FirstOperand.EvaluateLessOrEqual(context, SecondOperand); }

            /// <summary>
            /// Emission mirrors Evaluate: y &lt; x wrapped in Invert.
            /// </summary>
            protected override BooleanExpression GetEmitDelegator() { return SecondOperand.Less(FirstOperand).Invert(); }
        }
    }

    #endregion
}
