/*
 * Prices one hour of a resource rate table element for a single month and returns the per-hour
 * direct and burden costs as a CostInfo. Calculate fills a PricingBuffer with the direct rate and
 * the burden rates, then runs the burden algorithm's calculator on it. When a proposal is given,
 * both kinds of rate come from the proposal's overrides; otherwise they come from the element's
 * own tables. GetCostInfo then lays out the results in the CostInfo buffer.
 */
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using System;

namespace VALNOTEC.ProPricer.Model.Pricing.DirectRateTable
{
    public sealed class DirectRateTablePricingManager
    {
        private Proposal proposal;
        private int fiscalOffset;

        public DirectRateTablePricingManager(Proposal proposal, int fiscalOffset)
        {
            this.proposal = proposal;
            this.fiscalOffset = fiscalOffset;
        }

        private bool CanUseProposalOverrides => proposal != null;

        public CostInfo GetCostInfo(IResourceRateTableElement target, TimeFrame period, BurdenBaseInfo burdenBaseInfo = BurdenBaseInfo.None)
        {
            if (period.Unit != TimeUnit.Month) throw new InvalidOperationException();
            PricingBuffer result = Calculate(target, period);

            // Layout of info.buffer: index 0 holds the direct cost, and index 1 also receives it,
            // but only when BTLPosition is negative. From index 2 there is one slot per burden
            // cost element. After those come the burden bases, indexed by TypeSetIndex.
            CostInfo info = new CostInfo(result.Algorithm.BurdenCostElements, burdenBaseInfo != BurdenBaseInfo.None);
            info.buffer[0] += result.DirectCost;
            if (result.BTLPosition < 0) info.buffer[1] += result.DirectCost;
            int burdenBaseOffset = 2 + result.BurdenCost.Length;
            for (int i = 0; i < result.BurdenCost.Length; i++)
            {
                double cost = info.buffer[2 + i] += result.BurdenCost[i];
                if (burdenBaseInfo != BurdenBaseInfo.None)
                {
                    // Under SuppressZeroCost, elements whose cost is zero are skipped. Other modes
                    // add the base of every element whose type supports a base.
                    if (burdenBaseInfo != BurdenBaseInfo.SuppressZeroCost || result.BurdenCost[i] != 0.0)
                    {
                        IBurdenCostElement element = info.burdenElements[i];
                        if (element.Type.SupportsBase())
                        {
                            int j = element.TypeSetIndex;
                            // Under SuppressZeroCost, a base whose accumulated cost is still zero
                            // is forced to zero instead of being summed.
                            if (burdenBaseInfo == BurdenBaseInfo.SuppressZeroCost && cost == 0.0)
                                info.buffer[burdenBaseOffset + j] = 0.0;
                            else info.buffer[burdenBaseOffset + j] += result.BurdenBase[j];
                        }
                    }
                }
            }

            return info;
        }

        private PricingBuffer Calculate(IResourceRateTableElement target, TimeFrame period)
        {
            Resource resource = target.Resource;
            BurdenPool burdenPool = target.BurdenPool;

            double directRate = this.GetDirectRate(target, period);

            BurdenRateTable burdenRateTable = CanUseProposalOverrides ? proposal.ActualBurdenRateTable : target.Parent.BurdenRateTable;
            BurdenRateTableElement burdenRateTableElement = burdenPool == null ? null : burdenRateTable.Elements.Find(burdenPool);

            PricingCalculator calculator = burdenRateTable.Algorithm.GetCalculator();
            PricingBuffer result = calculator.CreateBuffer();
            // With a zero direct rate the calculator is not run, and the fresh buffer is returned
            // with all costs at zero. Setting Hours to 1 makes every cost a per-hour figure.
            if (directRate != 0.0)
            {
                result.Hours = 1.0;
                result.DirectRate = directRate;
                SetRates(burdenRateTableElement, period, result.BurdenRate);
                result.ResourceType = resource.Type;
                result.ResourceName = resource.Name;
                result.BurdenPoolName = burdenPool?.Name;
                result.ResourceClassName = target.ResourceClass?.Name;
                result.ResourceFields.SetFrom(target);
                result.FeeOverride = null;
                result.BTLPosition = target.BTLPosition;
                calculator.Calculate(result);
            }

            return result;
        }

        private double GetDirectRate(IResourceRateTableElement target, TimeFrame period)
        {
            // If no rate exists for the period, Value throws InvalidOperationException.
            if (CanUseProposalOverrides) return proposal.GetDirectRate(target.Resource, period).Value;
            else return target.GetRate(period).Value;
        }

        private void SetRates(BurdenRateTableElement target, TimeFrame period, double[] buffer)
        {
            // Without a burden pool no element is found, and BurdenRate stays all zero.
            if (target == null) return;

            TimeUnit timescale = target.Parent.InternalTimescale;
            // The fiscal offset shifts the period only when rates are kept per year, so the month
            // maps to the year that its shifted period falls in.
            TimeFrame ratePeriod = (fiscalOffset == 0 || timescale != TimeUnit.Year ? period : period.Shift(fiscalOffset)).ConvertTo(timescale);
            if (CanUseProposalOverrides) proposal.GetBurdenRates(target.BurdenPool, buffer, ratePeriod);
            else target.GetRates(ratePeriod, buffer);
        }
    }
}
