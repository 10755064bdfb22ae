using VALNOTEC.ProPricer.Model.Pricing.Excel;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using System.Reflection.Emit;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    #region BooleanComparison

    internal abstract class BooleanComparison : ComparisonOperator<BooleanExpression>
    {
        protected BooleanComparison(OperatorInfo info, BooleanExpression firstOperand, BooleanExpression secondOperand) : base(info, firstOperand, secondOperand) { }

        internal sealed class Equal : BooleanComparison
        {
            public Equal(BooleanExpression firstOperand, BooleanExpression secondOperand) : base(Operators.Equal, firstOperand, secondOperand) { }

            internal override BooleanExpression InvertCore() { return FirstOperand.NotEqual(SecondOperand); }

            public override bool Evaluate(PricingContext context) { return FirstOperand.Evaluate(context) == SecondOperand.Evaluate(context); }

            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context)
            {
                ExcelBooleanExpression first = FirstOperand.Evaluate(context);
                ExcelBooleanExpression second = SecondOperand.Evaluate(context);
                return (first & second) | (!first & !second);
            }

            internal override void Emit(CodeGenerator generator)
            {
                EmitOperands(generator);
                generator.Emit(OpCodes.Ceq);
            }

            internal override void EmitBrFalse(CodeGenerator generator, Label location)
            {
                EmitOperands(generator);
                generator.Emit(OpCodes.Bne_Un, location);
            }

            internal override void EmitBrTrue(CodeGenerator generator, Label location)
            {
                EmitOperands(generator);
                generator.Emit(OpCodes.Beq, location);
            }

            protected override string GetOperatorString() { return "=="; }
        }

        internal sealed class NotEqual : BooleanComparison
        {
            public NotEqual(BooleanExpression firstOperand, BooleanExpression secondOperand) : base(Operators.NotEqual, firstOperand, secondOperand) { }

            internal override BooleanExpression InvertCore() { return FirstOperand.Equal(SecondOperand); }

            public override bool Evaluate(PricingContext context) { return FirstOperand.Evaluate(context) != SecondOperand.Evaluate(context); }

            public override ExcelBooleanExpression Evaluate(ExcelPricingContext context)
            {
                ExcelBooleanExpression first = FirstOperand.Evaluate(context);
                ExcelBooleanExpression second = SecondOperand.Evaluate(context);
                return (first & !second) | (!first & second);
            }

            protected override BooleanExpression GetEmitDelegator() { return FirstOperand.Equal(SecondOperand).Invert(); }

            protected override string GetOperatorString() { return "!="; }
        }
    }

    #endregion BooleanComparison
}
