using VALNOTEC.ProPricer.Data;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal sealed partial class CallaTiaManager
    {
        private sealed partial class CostInfoManager
        {
            private partial struct CostInfoCalculator
            {
                /// <summary>
                /// Costs the spread amounts of the assignment that fall in the period, one
                /// timescale period at a time.
                /// </summary>
                public void Process(TimeFrame period)
                {
                    foreach(var item in Spread.GetIterator(new TimePeriod(period, 1).ConvertTo(unit)))
                        Process(item.Key, item.Value);
                }
            }
        }

        private sealed partial class CardRateProvider
        {
            /// <summary>
            /// The rate slot of the period in the rate card timescale: the card rates of the
            /// resource for that period, worked out once and kept; -1 when it has none.
            /// </summary>
            private int GetSlot(TimeFrame period)
            {
                var cardPeriod = new TimePeriod(period, 1).ConvertTo(Parent.Timescale).Start.Value;
                int slot;
                if(cache.TryGetValue(cardPeriod, out slot))
                    return slot;

                var info = Parent.PriceManager.GetRateInfo(Resource, cardPeriod);
                if(info == null)
                    slot = -1;
                else
                {
                    var rates = new double[Parent.RateElementCount];
                    System.Array.Copy(info.buffer, rates, System.Math.Min(rates.Length, info.buffer.Length));
                    slot = Parent.AddRates(rates);
                }

                cache.Add(cardPeriod, slot);
                return slot;
            }
        }

        private partial class CapFactorManager
        {
            internal partial struct FactorProvider
            {
                /// <summary>
                /// Fills the buffer with the cap factor of each burden cost element for the
                /// period: 1 for an uncapped element. Under the depletion method a capped element
                /// keeps 1 before the period the cap runs out in, takes its partial factor there
                /// and 0 after it.
                /// </summary>
                public void GetFactors(TimeFrame period, double[] buffer)
                {
                    for(int i = 0; i < buffer.Length; i++)
                        buffer[i] = 1;

                    for(int index = periodIndex; index >= 0; index = owner.periods[index].NextIndex)
                    {
                        var item = owner.periods[index];
                        if(item.ElementsCount == 0 || !item.Months.ConvertTo(period.Unit).Includes(period))
                            continue;

                        for(int i = 0; i < item.ElementsCount; i++)
                        {
                            var element = owner.capElements[item.ElementIndex + i];
                            var factor = element.Factor;
                            if(owner.owner.Info.CapMethod == CapMethod.Depletion && element.PartialPeriod != default(TimeFrame))
                                factor = period < element.PartialPeriod ? 1 : (period == element.PartialPeriod ? element.Factor : 0);
                            buffer[element.AlgoElement] = factor;
                        }
                        return;
                    }
                }
            }
        }
    }
}
