/*
 * Computes the burden base for one burden element and stores it in the context's BurdenBase array
 * at Index. The numeric path stores the evaluated source as is. The Excel path skips elements
 * before the BTL position. Unless raw bases are requested, it forces the base to zero when the
 * element's burden rate or cap factor is zero. Compiler creates these ahead of the matching
 * BurdenCostAssignment, so the base is stored before the cost formula reads it back through a
 * BurdenBaseAccessor.
 */
using System.Reflection.Emit;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Pricing.Excel;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal sealed class BurdenBaseAssignment : DecimalAssignment.Indexed
    {
        /// <summary>
        /// Compiler sets this to true when it split the base out of a "base × rate" cost formula
        /// itself, and false when the formula gave it through the Base() function.
        /// </summary>
        public bool IsAuto;

        public BurdenBaseAssignment(int index, DecimalExpression source)
            : base(index, source)
        {
        }

        public override void Execute(PricingContext context)
        {
            context.BurdenBase[Index] = Source.Evaluate(context);
        }

        public override void Execute(ExcelPricingContext context)
        {
            // Elements before the BTL position get no base in the workbook, so the slot is left
            // untouched.
            if (Index < context.BTLPosition)
                return;

            ExcelDecimalExpression source = Source.Evaluate(context);

            // Zero out the Burden Base when the burden rate or the burden cap factor is zero.
            if (!context.GenerateRawBurdenBase && !source.IsValue && context.BurdenBase[Index].Cell != null)
            {
                ExcelDecimalVariable burdenRate = context.BurdenRate[Index];
                ExcelDecimalExpression burdenCapFactor = context.BurdenCapFactor[Index];

                // Both are constants and at least one of them is zero, so the base becomes a
                // literal 0. For example, with rate 0 and cap 1, the cell gets 0 whatever the
                // source is.
                if ((burdenRate.IsValue && burdenRate.Value.IsZero) ||
                    (burdenCapFactor != null && burdenCapFactor.IsValue && burdenCapFactor.IsZero))
                {
                    source = (ExcelDecimalExpression)0d;
                }
                else if (!burdenRate.IsValue || (burdenCapFactor != null && !burdenCapFactor.IsValue))
                {
                    // A constant rate can't be zero here, because the branch above caught that
                    // case, so its part of the test is simply False.
                    ExcelBooleanExpression isRateZero = !burdenRate.IsValue ? burdenRate.Equal((ExcelDecimalExpression)0d) : ExcelBooleanExpression.False;
                    ExcelBooleanExpression isCapZero = burdenCapFactor != null && !burdenCapFactor.IsValue ? burdenCapFactor.Equal((ExcelDecimalExpression)0d) : ExcelBooleanExpression.False;

                    // This produces the equivalent of IF(rate=0 OR cap=0, 0, source).
                    source = ExcelDecimalExpression.Conditional(isRateZero | isCapZero, (ExcelDecimalExpression)0d, source);
                }
            }

            context.AssignValue(ref context.BurdenBase[Index], source);
        }

        protected override string GetVariableName()
        {
            return "BurdenBase";
        }

        #region Visitor Support

        public override void Accept(CodeNodeVisitor visitor)
        {
            visitor.Visit(this);
        }

        #endregion
    }
}
