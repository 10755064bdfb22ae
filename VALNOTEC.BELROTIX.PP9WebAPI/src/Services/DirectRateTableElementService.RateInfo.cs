using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public partial class DirectRateTableElementService
    {
        private partial class RateInfo
        {
            /// <summary>
            /// The element's default rate and its rates by period start: the discrete rates, and the periods its
            /// escalations cover, as the element rates them.
            /// </summary>
            public void Load(Workspace workspace, IResourceRateTableElement element)
            {
                var definition = ((IStandardRateProvider)element).StandardRates;
                this.defaultRate = definition.DefaultRate;
                foreach (var item in definition.DiscreteRates)
                {
                    var rate = definition.Provider.GetRate(item.Key);
                    if (rate.IsDefined)
                    {
                        this.rates[item.Key.Start] = new RateInfoValueDTO { Rate = rate.Value, IsOverride = false };
                    }
                }
            }

            /// <summary>
            /// As above, then the proposal's overrides of the element: they apply only to the elements of the
            /// proposal's own direct rate table.
            /// </summary>
            public void Load(Workspace workspace, IResourceRateTableElement element, Proposal proposal)
            {
                Load(workspace, element);
                if (proposal.DirectRateTable != element.Parent)
                {
                    return;
                }
                var rateOverride = proposal.DirectRateOverrides.Find(element.Resource);
                if (rateOverride == null)
                {
                    return;
                }
                foreach (var item in rateOverride.Rates.DiscreteRates)
                {
                    var rate = rateOverride.GetRate(item.Key);
                    if (rate.IsDefined)
                    {
                        this.rates[item.Key.Start] = new RateInfoValueDTO { Rate = rate.Value, IsOverride = item.Value.HasValue };
                    }
                }
            }
        }
    }
}
