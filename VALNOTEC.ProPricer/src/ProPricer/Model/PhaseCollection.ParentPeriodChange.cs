using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class PhaseCollection
    {
        /// <summary>
        /// As after a timescale change: the first phase always starts at the proposal start, so it
        /// moves to the start of the new period, and every phase is refreshed because the end
        /// dates derive from the period.
        /// </summary>
        internal void OnParentPeriodModified(TimePeriod oldPeriod, TimePeriod newPeriod)
        {
            if (items.Count == 0)
                return;
            if (items[0].UpdateStartDate(BasePeriod.Start.Value, Parent.ChildUndoContext))
                base.OnEdited(new BOCollectionEditEventArgs(BOCollectionEditAction.Update, null));
            base.OnChanged(CoreCollectionChangedEventArgs.Refresh);
        }
    }
}
