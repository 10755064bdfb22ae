/*
 * Computes the burden cost of a cost-level element. It works like BurdenCostAssignment but does
 * not multiply by the cap factor or set the used flag in its Execute overrides. When the element
 * sits at the direct-cost level, the direct cost is added to the evaluated source. For example,
 * with Index and DirectCostLevel both 3, a source of 100 and a DirectCost of 50, the stored cost
 * is 150.
 */
using System.Reflection.Emit;
using VALNOTEC.ProPricer.Model.Pricing.Excel;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal sealed class BurdenCostLevelAssignment : BurdenCostAssignment
    {
        public BurdenCostLevelAssignment(int index, DecimalExpression source)
            : base(index, source)
        {
        }

        public override void Execute(PricingContext context)
        {
            // The same guards as the parent: skip elements before the BTL position and actual
            // costs.
            if (Index >= context.BTLPosition && !context.BurdenCostIsActual[Index])
            {
                double value = Source.Evaluate(context);

                if (Index == context.DirectCostLevel)
                    value += context.DirectCost;

                context.BurdenCost[Index] = value;
            }
        }

        public override void Execute(ExcelPricingContext context)
        {
            if (Index >= context.BTLPosition && !context.BurdenCostIsActual[Index])
            {
                ExcelDecimalExpression value = Source.Evaluate(context);

                // The Excel path adds BaseDirectCost, not DirectCost.
                if (Index == context.DirectCostLevel)
                    value += context.BaseDirectCost;

                context.AssignValue(ref context.BurdenCost[Index], value);
            }
        }

        protected override void EmitSource(CodeGenerator generator)
        {
            // The direct-cost addition is emitted only when the BTL position is in use. Otherwise
            // the emitted source has no such addition.
            if (generator.UseBTLPosition)
            {
                Label calcCostLabel = generator.DefineLabel();

                // This leaves the source value on the stack for the conditional add below.
                base.EmitSource(generator);

                generator.Emit_Ldc_I4(Index);
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField("DirectCostLevel"));
                // Bne_Un compares the pushed Index with DirectCostLevel and jumps past the add
                // when they differ, leaving the source value unchanged.
                generator.Emit(OpCodes.Bne_Un, calcCostLabel);
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField("DirectCost"));
                generator.Emit(OpCodes.Add);

                generator.MarkLabel(calcCostLabel);
            }
            else
                base.EmitSource(generator);
        }
    }
}
