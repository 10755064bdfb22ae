/*
 * Holds the inputs and outputs of one pricing calculation for a single calculator, with its arrays
 * sized from that calculator's algorithm. Calculate runs the calculator on this buffer in place.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using System.Runtime.CompilerServices;

namespace VALNOTEC.ProPricer.Model.Pricing
{
    public sealed class PricingBuffer : PricingBufferBase
    {
        /// <summary>
        /// When set, the direct cost is stored as the total price and all burden results are
        /// cleared.
        /// </summary>
        internal bool DirectCostIsTotalPrice;

        internal readonly PricingCalculator Calculator;
        public IAlgorithm Algorithm => Calculator.Algorithm;

        internal PricingBuffer(PricingCalculator calculator)
            : base(calculator.Algorithm.BurdenCostElements.Count, calculator.ResourceFieldNames)
        {
            Calculator = calculator;
            // BurdenRate and BurdenBase get one slot per regular element. BurdenCapFactor and
            // BurdenCost get one slot per element of any kind, and cap factors start at 1.
            BurdenRate = new double[Algorithm.BurdenCostElements.Regular.Count];
            BurdenBase = new double[Algorithm.BurdenCostElements.Regular.Count];
            BurdenCapFactor = new double[Algorithm.BurdenCostElements.Count];
            for (int i = 0; i < BurdenCapFactor.Length; i++) BurdenCapFactor[i] = 1.0;
            BurdenCost = new double[Algorithm.BurdenCostElements.Count];
        }

        public double? FeeOverride;
        public double? ScheduledRate;
        public double Hours;
        public double HolidayHours, PTOHours, OtherHours;
        public double DirectRate;
        public double DirectCost;
        public readonly double[] BurdenRate;
        public readonly double[] BurdenBase;
        public readonly double[] BurdenCapFactor;
        public readonly double[] BurdenCost;
        /// <summary>
        /// Stays null unless a caller sets it. When present, Calculate fills it with one entry per
        /// regular element.
        /// </summary>
        internal bool[] BurdenRateUsed;

        public void Calculate() => Calculator.Calculate(this);
    }
}
