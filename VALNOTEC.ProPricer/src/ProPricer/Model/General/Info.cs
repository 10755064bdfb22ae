/*
 * CostInfo keeps pricing totals in one flat array of doubles. Base cost is at slot 0 and direct
 * cost at slot 1, with one slot per burden element from slot 2. Optional burden-base values per
 * regular element follow those slots. The + and / operators each build a new instance, laid out
 * from the left operand's element collection. CostAuditInfo reads burden rates from a
 * PricingBuffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Pricing;

namespace VALNOTEC.ProPricer.Model.General
{
    // Cost

    public sealed class CostInfo
    {
        internal const int BaseCostOffset = 0;
        internal const int DirectCostOffset = 1;
        internal const int BurdenCostOffset = 2;

        internal IBurdenCostElementCollection<IBurdenCostElement> burdenElements;
        internal double[] buffer;

        internal CostInfo(IBurdenCostElementCollection<IBurdenCostElement> burdenElements, bool includeBase)
        {
            this.burdenElements = burdenElements;
            // For example, 3 burden elements with 2 regular ones give 2+3+2=7 slots when
            // includeBase is true and 5 when it is false, and HasBurdenBaseInfo tells the two
            // apart by that length.
            buffer = new double[2 + burdenElements.Count + (includeBase ? burdenElements.Regular.Count : 0)];
        }

        public IBurdenCostElementCollection<IBurdenCostElement> BurdenElements
        {
            get { return burdenElements; }
        }

        public double BaseCost => buffer[BaseCostOffset];
        public double DirectCost => buffer[DirectCostOffset];
        public double BurdenCost(int index)
        {
            var element = burdenElements[index];
            // The slot comes from the element's Position, not from the index that was passed in.
            return buffer[BurdenCostOffset + element.Position];
        }

        // The burden base information is only fully valid for regular burden elements,
        // and only for elements with type different from base cost.
        // Otherwise, in particular when any of the special cost burden elements is involved,
        // their values are not reliably calculated. Therefore, we don't collect them at all.

        public bool HasBurdenBaseInfo => buffer.Length > BurdenCostOffset + burdenElements.Count;

        public double? BurdenBase(int index)
        {
            if (!HasBurdenBaseInfo)
                return null;

            var element = burdenElements[index];
            if (!element.Type.SupportsBase())
                return null;

            // Base values sit after every burden slot and are addressed by the element's
            // TypeSetIndex.
            var value = buffer[BurdenCostOffset + burdenElements.Count + element.TypeSetIndex];
            return value;
        }

        public static CostInfo operator +(CostInfo left, CostInfo right)
        {
            // Tolerant of nulls, simplifies client code.
            if (left == null) return right;
            if (right == null) return left;

            // The sum keeps base info only if both operands have it, so the loop reads only slots
            // that both buffers contain.
            var value = new CostInfo(left.burdenElements, left.HasBurdenBaseInfo && right.HasBurdenBaseInfo);
            for (int i=0; i < value.buffer.Length; i++)
                value.buffer[i] = left.buffer[i] + right.buffer[i];
            return value;
        }

        public static CostInfo operator /(CostInfo value, double divisor)
        {
            // Tolerant of zeros, simplifies client code.
            if (value == null || divisor == 0) return null;

            // The result keeps the input's layout, including its base info.
            var result = new CostInfo(value.burdenElements, value.HasBurdenBaseInfo);
            for (int i=0; i < result.buffer.Length; i++)
                result.buffer[i] = value.buffer[i] / divisor;
            return result;
        }
    }

    public sealed class CostAuditInfo
    {
        private PricingBuffer source;

        internal CostAuditInfo(PricingBuffer source)
        {
            this.source = source;
        }

        public IAlgorithm Algorithm => source.Algorithm;

        public IReadOnlyList<IBurdenCostElement> BurdenRateElements => Algorithm.BurdenCostElements.Regular;

        /// <summary>
        /// Index addresses the source arrays directly, lining up with BurdenRateElements.
        /// </summary>
        public double BurdenRate(int index) => source.BurdenRate[index];
        public bool BurdenRateUsed(int index) => source.BurdenRateUsed[index];
    }
}
