namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    using System.Collections.Generic;
    using DTOs;
    using ProPricer.Data;
    using ProPricer.Model;
    using ProPricer.Model.General;

    public partial class BurdenRateTableElementService
    {
        private partial class BurdenCostInfo
        {
            /// <summary>
            /// One entry for every input cost element, filled with the element's rates by period start (in
            /// the table's timescale) when rates are asked for.
            /// </summary>
            public void Load(Workspace workspace, BurdenRateTableElement element, IReadOnlyList<BurdenCostElement> inputCostElements, TimeUnit tableTimeUnit, bool loadRates)
            {
                foreach (var costElement in inputCostElements)
                {
                    data[costElement.Name] = new Dictionary<System.DateTime, RateInfoValueDTO>();
                }
                if (loadRates)
                {
                    AddRates(element.Rates, tableTimeUnit, false);
                }
            }

            /// <summary>
            /// As above, then the proposal's overrides of the burden pool: they apply only to the elements of the
            /// proposal's own burden rate table.
            /// </summary>
            public void Load(Workspace workspace, BurdenRateTableElement element, IReadOnlyList<BurdenCostElement> inputCostElements, TimeUnit tableTimeUnit, bool loadRates, Proposal proposal)
            {
                Load(workspace, element, inputCostElements, tableTimeUnit, loadRates);
                if (!loadRates || proposal.BurdenRateTable != element.Parent)
                {
                    return;
                }
                var rateOverride = proposal.BurdenRateOverrides.Find(element.BurdenPool);
                if (rateOverride != null)
                {
                    AddRates(rateOverride.Rates, tableTimeUnit, true);
                }
            }

            /// <summary>
            /// Rates of cost elements that are not among the input cost elements are left out.
            /// </summary>
            private void AddRates(IEnumerable<KeyValuePair<TimephasedBurdenCostElement, double>> source, TimeUnit tableTimeUnit, bool isOverride)
            {
                foreach (var item in source)
                {
                    Dictionary<System.DateTime, RateInfoValueDTO> rates;
                    if (data.TryGetValue(item.Key.Element.Name, out rates))
                    {
                        rates[item.Key.Period.StartUnit(tableTimeUnit).Start] = new RateInfoValueDTO { Rate = item.Value, IsOverride = isOverride };
                    }
                }
            }
        }
    }
}
