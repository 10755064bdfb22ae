using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class PhaseCollection
    {
        /// <summary>
        /// Only the first phase follows a timescale change (OnTimescaleInfoChanged moves it to the
        /// new period start), so any further phase blocks a change of unit, and after a change of
        /// fiscal offset every further phase must still start inside the new timescaled period.
        /// </summary>
        internal void EnsureCanChangeTimescaleInfo(TimescaleInfo oldInfo, TimescaleInfo newInfo)
        {
            if (items.Count < 2)
                return;

            if (newInfo.Unit != oldInfo.Unit)
                throw new BOException(Parent, BOExceptionMessage.Proposal_Timescale_Phases);

            TimePeriod newBasePeriod = newInfo.Convert(Parent.PeriodInternal);
            for (int i = 1; i < items.Count; i++)
            {
                if (!newBasePeriod.Includes(items[i].StartDateCore))
                    throw new BOException(Parent, BOExceptionMessage.Proposal_Timescale_PhasesOutside);
            }
        }
    }
}
