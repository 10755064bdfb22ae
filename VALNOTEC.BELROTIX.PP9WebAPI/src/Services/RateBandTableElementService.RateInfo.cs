namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    using DTOs;
    using ProPricer.Model;
    using ProPricer.Model.General;

    public partial class RateBandTableElementService
    {
        private partial class RateInfo
        {
            /// <summary>
            /// The band's default rate and its rates by period start: the discrete rates, and the periods its
            /// escalations cover, as the element rates them.
            /// </summary>
            public void Load(Workspace workspace, BandRateTableElement element)
            {
                var definition = ((IStandardRateProvider)element).StandardRates;
                defaultRate = definition.DefaultRate;
                foreach (var item in definition.DiscreteRates)
                {
                    var rate = element.GetRate(item.Key);
                    if (rate.IsDefined)
                    {
                        rates[item.Key.Start] = new RateInfoValueDTO { Rate = rate.Value, IsOverride = false };
                    }
                }
            }

            /// <summary>
            /// As above, then the proposal's overrides of the band: they apply only to the elements of the
            /// proposal's own band rate table.
            /// </summary>
            public void Load(Workspace workspace, BandRateTableElement element, Proposal proposal)
            {
                Load(workspace, element);
                if (proposal.BandRateTable != element.Parent)
                {
                    return;
                }
                var rateOverride = proposal.BandRateOverrides.Find(element.RateBand);
                if (rateOverride == null)
                {
                    return;
                }
                foreach (var item in rateOverride.Rates.DiscreteRates)
                {
                    var rate = rateOverride.GetRate(item.Key);
                    if (rate.IsDefined)
                    {
                        rates[item.Key.Start] = new RateInfoValueDTO { Rate = rate.Value, IsOverride = item.Value.HasValue };
                    }
                }
            }
        }
    }
}
