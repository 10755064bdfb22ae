/*
 * Carries the buffer fields that PrepareFrom copies into a pricing context. The defaults are a
 * cost-based fee, a labor resource and no BTL position.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Pricing
{
    public abstract class PricingBufferBase
    {
        public ContractType ContractType;
        public ProfitType FeeBase = ProfitType.Cost;
        public ResourceType ResourceType = ResourceType.Labor;
        public bool UseScheduledRates;
        public double Quantity;
        public string ResourceName;
        public string BurdenPoolName;
        public string ResourceClassName;
        public readonly ResourceFieldValueBuffer ResourceFields;
        public bool HoursIsActual;
        public bool DirectCostIsActual;
        /// <summary>
        /// One flag per burden cost element. Calculate keeps a flagged cost instead of resetting
        /// it.
        /// </summary>
        public readonly bool[] BurdenCostIsActual;
        /// <summary>
        /// -1 means no BTL position. PrepareFrom passes this value on increased by one.
        /// </summary>
        public int BTLPosition = -1;
        public int AmountLevel = -2;

        private protected PricingBufferBase(int burdenCostElementCount, SetBuffer<string> resourceFieldNames)
        {
            this.BurdenCostIsActual = new bool[burdenCostElementCount];
            this.ResourceFields = new ResourceFieldValueBuffer(resourceFieldNames);
        }
    }
}
