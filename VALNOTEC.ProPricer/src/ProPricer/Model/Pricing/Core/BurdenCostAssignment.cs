/*
 * Computes the burden cost of one non-level burden element and stores it in BurdenCost[Index]. It
 * has three forms: numeric execution, Excel formula generation, and IL emission. All three skip
 * elements before the BTL position and elements whose cost is already marked as actual. They scale
 * the source by the element's burden cap factor and record in BurdenCostUsed that the cost was
 * calculated. The emitted IL reads the context fields from argument 0. It decides at emit time,
 * from the element's type, whether to set the used flag and whether to apply the cap.
 */
using System;
using System.Reflection.Emit;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Pricing.Excel;

namespace VALNOTEC.ProPricer.Model.Pricing.Core
{
    internal class BurdenCostAssignment : DecimalAssignment.Indexed
    {
        public BurdenCostAssignment(int index, DecimalExpression source)
            : base(index, source)
        {
        }

        public override void Execute(PricingContext context)
        {
            // Actual costs are kept as they are. Only calculated costs are overwritten and flagged
            // as used.
            if (Index >= context.BTLPosition && !context.BurdenCostIsActual[Index])
            {
                context.BurdenCostUsed[Index] = true;
                // For example, a source of 200 with cap factor 0.5 stores 100.
                context.BurdenCost[Index] = Source.Evaluate(context) * context.BurdenCapFactor[Index];
            }
        }

        public override void Execute(ExcelPricingContext context)
        {
            if (Index >= context.BTLPosition && !context.BurdenCostIsActual[Index])
            {
                ExcelDecimalExpression source = Source.Evaluate(context);
                ExcelDecimalExpression burdenCapFactor = context.BurdenCapFactor[Index];

                // A null cap factor means the element has no cap cell, so the source is used
                // unscaled.
                if (burdenCapFactor != null)
                    source *= burdenCapFactor;

                context.AssignValue(ref context.BurdenCost[Index], source);
            }
        }

        internal override void Emit(CodeGenerator generator)
        {
            Label endLabel = generator.DefineLabel();

            // Emitted as: if (Index < BTLPosition) skip. Index is pushed first, so Blt branches
            // when Index is the smaller value.
            if (generator.UseBTLPosition)
            {
                generator.Emit_Ldc_I4(Index);
                generator.EmitBTLPosition();
                generator.Emit(OpCodes.Blt, endLabel);
            }

            // Loads BurdenCostIsActual[Index] as a byte and skips everything when it is non-zero.
            generator.Emit(OpCodes.Ldarg_0);
            generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField("BurdenCostIsActual"));
            generator.Emit_Ldc_I4(Index);
            generator.Emit(OpCodes.Ldelem_I1);
            generator.Emit(OpCodes.Brtrue, endLabel);

            // The element type is known at emit time. The flag store is emitted only for types
            // that support a rate.
            if (generator.Target.BurdenCostElements[Index].Type.SupportsRate())
            {
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField("BurdenCostUsed"));
                generator.Emit_Ldc_I4(Index);
                generator.Emit(OpCodes.Ldc_I4_1);
                generator.Emit(OpCodes.Stelem_I1);
            }

            // The base emission runs only on the fall-through path, so both guards above can skip
            // it.
            base.Emit(generator);

            // Both skip branches land here, after the store.
            generator.MarkLabel(endLabel);
        }

        protected override void EmitSource(CodeGenerator generator)
        {
            base.EmitSource(generator);

            // The cap multiply is emitted only for types that support a cap. It reads
            // BurdenCapFactor[Index] as a double and multiplies the source value left on the
            // stack.
            if (generator.Target.BurdenCostElements[Index].Type.SupportsCap())
            {
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldfld, typeof(PricingContext).GetField("BurdenCapFactor"));
                generator.Emit_Ldc_I4(Index);
                generator.Emit(OpCodes.Ldelem_R8);
                generator.Emit(OpCodes.Mul);
            }
        }

        protected override string GetVariableName()
        {
            return "BurdenCost";
        }

        #region Visitor Support

        public override void Accept(CodeNodeVisitor visitor)
        {
            visitor.Visit(this);
        }

        #endregion
    }
}
