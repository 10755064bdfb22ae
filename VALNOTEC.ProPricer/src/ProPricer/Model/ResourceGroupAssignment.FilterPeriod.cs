using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class ResourceGroupAssignment
    {
        /// <summary>
        /// After a change of the proposal's timescale information: a bounded base filter period
        /// is kept in the proposal's (new) timescale; the frames it names stay the same.
        /// </summary>
        internal void UpdateFilterPeriod()
        {
            ref var period = ref BaseFilterPeriodInternal;
            if (period.HasLimits && period.Unit != TimescaleInternal)
                period = period.ConvertTo(TimescaleInternal);
        }

        /// <summary>
        /// A flex shift moves a bounded base filter period with the dates it stands for.
        /// </summary>
        private void AdjustBaseFilterPeriod(FlexShiftOperation operation)
        {
            ref var period = ref BaseFilterPeriodInternal;
            if (!period.HasLimits)
                return;
            var proposal = ParentProposal;
            period = proposal.ToTimescaledPeriodInternal(operation.ApplyTo(proposal.TimescaleInfoInternal.ConvertBack(period, proposal.PeriodInternal)));
        }
    }
}
