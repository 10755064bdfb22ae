/*
 * Runs a compiled pricing formula for an algorithm against a PricingBuffer. The constructor
 * compiles the formula once and emits two dynamic methods, one for buffers with a BTL position and
 * one for buffers without. Calculate copies the buffer into a PricingContext, mapping
 * regular-element arrays to element positions, and runs the matching delegate. It then copies
 * bases and rate-used flags back, while burden costs are written straight into the buffer's array.
 * One idle context is cached and swapped with Interlocked operations, so concurrent calls each
 * work on their own context.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Pricing.Core;
using VALNOTEC.ProPricer.Model.Pricing.Formula;
using System;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Threading;

namespace VALNOTEC.ProPricer.Model.Pricing
{
    public sealed class PricingCalculator
    {
        public readonly IAlgorithm Algorithm;
        private Statement code;
        private int userVariableCount;
        private Action<PricingContext> nativeCalculator;
        private Action<PricingContext> nativeBTLCalculator;
        public readonly bool UsesWorkScheduleRelatedParameters;
        internal SetBuffer<string> ResourceFieldNames;
        private PricingContext cachedContext;

        public PricingCalculator(IAlgorithm target) : this(new FormulaInfo(target)) { }

        /// <summary>
        /// Hold the element position and the type-set index of the total fee rate. Both stay -1
        /// when the algorithm has no fee element that supports a rate.
        /// </summary>
        int feeRatePosition = -1;
        int feeRateIndex = -1;

        public PricingCalculator(FormulaInfo target)
        {
            IAlgorithm algorithm = target.Target;
            this.Algorithm = algorithm;

            IBurdenCostElement fee = algorithm.TotalFeeElement;
            if (fee != null && fee.Type.SupportsRate())
            {
                feeRatePosition = fee.Position;
                feeRateIndex = fee.TypeSetIndex;
            }
            CompileResult result = Compiler.Invoke(target);
            this.code = result.Code;
            this.userVariableCount = result.UserVariableCount;
            this.nativeCalculator = CreateNativeCalculator(false);
            this.nativeBTLCalculator = CreateNativeCalculator(true);
            this.UsesWorkScheduleRelatedParameters = result.UsesWorkScheduleRelatedParameters;
            this.ResourceFieldNames = result.ResourceFieldNames;
        }

        public PricingBuffer CreateBuffer() => new PricingBuffer(this);

        internal void Calculate(PricingBuffer buffer)
        {
            IBurdenCostElementCollection<IBurdenCostElement> allElements = this.Algorithm.BurdenCostElements;

            // Direct cost is hours times rate unless the caller supplied it as actual. For
            // example, 8 hours at 50 gives 400.
            if (!buffer.DirectCostIsActual) buffer.DirectCost = buffer.Hours * buffer.DirectRate;

            if (buffer.DirectCostIsTotalPrice)
            {
                // Total-price mode skips the formula: burden bases and costs are cleared, and the
                // whole direct cost goes into the total price element.
                Array.Clear(buffer.BurdenBase, 0, buffer.BurdenBase.Length);
                Array.Clear(buffer.BurdenCost, 0, buffer.BurdenCost.Length);
                buffer.BurdenCost[this.Algorithm.TotalPriceElement.Position] = buffer.DirectCost;
                if (buffer.BurdenRateUsed != null) Array.Clear(buffer.BurdenRateUsed, 0, buffer.BurdenRateUsed.Length);
                return;
            }

            PricingContext context = GetContext();
            context.PrepareFrom(buffer);
            context.ResourceType = buffer.ResourceType;
            context.Hours = buffer.Hours;
            if (UsesWorkScheduleRelatedParameters)
            {
                context.HolidayHours = buffer.HolidayHours;
                context.PTOHours = buffer.PTOHours;
                context.OtherHours = buffer.OtherHours;
            }
            context.DirectRate = buffer.DirectRate;
            context.DirectCost = buffer.DirectCost;
            context.BurdenCapFactor = buffer.BurdenCapFactor;
            // Regular rates are stored by element position. For example, if regular element 0 sits
            // at position 2, BurdenRate[0] goes to context.BurdenRate[2]. A fee override then
            // replaces the fee rate.
            for (int i = 0; i < buffer.BurdenRate.Length; i++) context.BurdenRate[allElements.Regular[i].Position] = buffer.BurdenRate[i];
            if (buffer.FeeOverride != null && feeRatePosition >= 0) context.BurdenRate[feeRatePosition] = buffer.FeeOverride.GetValueOrDefault();
            Array.Clear(context.BurdenBase, 0, context.BurdenBase.Length);
            // Sharing the array makes the formula write its costs straight into the buffer. Actual
            // costs and rate-modifier entries are kept, and all others are reset to zero.
            context.BurdenCost = buffer.BurdenCost;
            for (int i = 0; i < context.BurdenCost.Length; i++)
            {
                if (!context.BurdenCostIsActual[i] && !allElements[i].Type.IsRateModifier())
                    context.BurdenCost[i] = 0.0;
            }

            context.ContractType = buffer.ContractType;
            context.FeeBase = buffer.FeeBase;
            context.HasFeeOverride = buffer.FeeOverride != null;
            context.FeeOverride = buffer.FeeOverride.GetValueOrDefault();
            context.HasScheduledRate = buffer.ScheduledRate != null;
            context.ScheduledRate = buffer.ScheduledRate.GetValueOrDefault();

            // Per-run variables are reset so that nothing carries over from the previous use of a
            // cached context.
            context.WorkHoursPerWeek = context.PremiumHoursPerWeek = context.PremiumRate = 0.0;
            Array.Clear(context.UserVariable, 0, context.UserVariable.Length);
            // Used flags are tracked only when the caller asked for them.
            if (buffer.BurdenRateUsed != null)
            {
                Array.Clear(context.BurdenRateUsed, 0, context.BurdenRateUsed.Length);
                Array.Clear(context.BurdenCostUsed, 0, context.BurdenCostUsed.Length);
            }

            Execute(context);

            for (int i = 0; i < buffer.BurdenBase.Length; i++) buffer.BurdenBase[i] = context.BurdenBase[allElements.Regular[i].Position];
            if (buffer.BurdenRateUsed != null)
            {
                for (int i = 0; i < buffer.BurdenRateUsed.Length; i++)
                {
                    // A rate counts as used only when all of these hold: its element lies above
                    // the buffer's BTL position, its cost was not supplied as actual, and the
                    // formula used both the rate and the cost.
                    int j = allElements.Regular[i].Position;
                    buffer.BurdenRateUsed[i] = j > buffer.BTLPosition
                        && !buffer.BurdenCostIsActual[j]
                        && context.BurdenRateUsed[j] && context.BurdenCostUsed[j];
                }
                // A fee rate that was overridden is reported as not used.
                if (buffer.FeeOverride != null && feeRateIndex >= 0) buffer.BurdenRateUsed[feeRateIndex] = false;
            }

            ReleaseContext(context);
        }

        private void Execute(PricingContext context)
        {
            // Context position 0 corresponds to a buffer BTL position of -1.
            if (context.BTLPosition == 0) nativeCalculator(context);
            else nativeBTLCalculator(context);
        }

        private Action<PricingContext> CreateNativeCalculator(bool useBTLPosition)
        {
            // Owner type PricingCalculator and skipVisibility true let the emitted code reach
            // non-public members.
            DynamicMethod method = new DynamicMethod(string.Empty, null, new Type[] { typeof(PricingContext) }, typeof(PricingCalculator), true);
            Emit(method.GetILGenerator(), useBTLPosition);
            return method.CreateDelegate<Action<PricingContext>>();
        }

        internal void Emit(ILGenerator ilGenerator, bool useBTLPosition)
        {
            CodeGenerator generator = new CodeGenerator(ilGenerator, this.Algorithm, useBTLPosition);
            this.code.Emit(generator);
            generator.Emit(OpCodes.Ret);
        }

        /// <summary>
        /// Takes the cached context if one is idle, otherwise builds a new one. Releasing stores
        /// the context back only when the slot is empty.
        /// </summary>
        private PricingContext GetContext() => Interlocked.Exchange(ref this.cachedContext, null) ?? new PricingContext(this.Algorithm, this.userVariableCount);

        private void ReleaseContext(PricingContext context) => Interlocked.CompareExchange(ref this.cachedContext, context, null);
    }
}
