using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.BELROTIX.PP9WebAPI.DTOs;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Services
{
    public partial class TravelRateTableElementService
    {
        private partial class RateInfo
        {
            /// <summary>
            /// The expense's default rates and its rates by period start: the discrete rates, and the periods their
            /// escalations cover, as the expense rates them. The weekly and monthly rates only where the expense and
            /// the table have them.
            /// </summary>
            public void Load(Workspace workspace, TravelRateTableElement element, TravelRateTableElement.Expense expense)
            {
                this.defaultRate = expense.Rate;
                AddRates(this.rates, expense.Rates.DiscreteRates, expense.Rates.Provider, false);
                if (expense.Definition.SupportsRate(TravelRateType.Rate2, element.Parent))
                {
                    this.defaultRate2 = expense.Rate2;
                    AddRates(this.rates2, expense.Rates2.DiscreteRates, expense.Rates2.Provider, false);
                }
                if (expense.Definition.SupportsRate(TravelRateType.Rate3, element.Parent))
                {
                    this.defaultRate3 = expense.Rate3;
                    AddRates(this.rates3, expense.Rates3.DiscreteRates, expense.Rates3.Provider, false);
                }
            }

            /// <summary>
            /// As above, then the proposal's overrides of the expense: they apply only to the elements of the
            /// proposal's own travel rate table.
            /// </summary>
            public void Load(Workspace workspace, TravelRateTableElement element, TravelRateTableElement.Expense expense, Proposal proposal)
            {
                Load(workspace, element, expense);
                if (proposal.TravelRateTable != element.Parent)
                {
                    return;
                }
                var travelOverride = proposal.TravelRateOverrides.Find(element.Travel);
                if (travelOverride == null)
                {
                    return;
                }
                var expenseOverride = travelOverride.Expenses[expense.Definition.Index];
                if (expenseOverride.Rate.HasValue)
                {
                    this.defaultRate = expenseOverride.Rate.Value;
                    this.isDefaultRateOverride = true;
                }
                AddRates(this.rates, expenseOverride.Rates.DiscreteRates, expenseOverride.Rates.Provider, true);
                if (expense.Definition.SupportsRate(TravelRateType.Rate2, proposal))
                {
                    if (expenseOverride.Rate2.HasValue)
                    {
                        this.defaultRate2 = expenseOverride.Rate2;
                        this.isDefaultRate2Override = true;
                    }
                    AddRates(this.rates2, expenseOverride.Rates2.DiscreteRates, expenseOverride.Rates2.Provider, true);
                }
                if (expense.Definition.SupportsRate(TravelRateType.Rate3, proposal))
                {
                    if (expenseOverride.Rate3.HasValue)
                    {
                        this.defaultRate3 = expenseOverride.Rate3;
                        this.isDefaultRate3Override = true;
                    }
                    AddRates(this.rates3, expenseOverride.Rates3.DiscreteRates, expenseOverride.Rates3.Provider, true);
                }
            }

            /// <summary>
            /// An override marks only the periods it sets itself; the periods it leaves to the table keep the
            /// table's rate.
            /// </summary>
            private static void AddRates(Dictionary<DateTime, RateInfoValueDTO> target, IEnumerable<KeyValuePair<TimeFrame, double?>> discreteRates, IRateProvider provider, bool isOverride)
            {
                foreach (var item in discreteRates)
                {
                    var rate = provider.GetRate(item.Key);
                    if (rate.IsDefined)
                    {
                        target[item.Key.Start] = new RateInfoValueDTO { Rate = rate.Value, IsOverride = isOverride && item.Value.HasValue };
                    }
                }
            }
        }
    }
}
