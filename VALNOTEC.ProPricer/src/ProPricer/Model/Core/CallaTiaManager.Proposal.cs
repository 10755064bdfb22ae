using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model.Core
{
    internal sealed partial class CallaTiaManager
    {
        /// <summary>
        /// A change of the proposal may switch autogroups or resource allocations on or off, move
        /// the escalation base date or swap its rate tables. The settings kept here are refreshed;
        /// a changed setting invalidates every task, and in any case an update is requested, in
        /// which the rate managers compare their tables.
        /// </summary>
        internal void OnProposalChanged()
        {
            if(disposed)
                return;

            var data = Proposal.DataBuffer;
            bool settingsChanged = applyAutogroups != data.ApplyAutogroups
                || applyResourceAllocations != data.ApplyResourceAllocations
                || escalationRateBaseDate != data.EscalationRateBaseDate;

            applyAutogroups = data.ApplyAutogroups;
            applyResourceAllocations = data.ApplyResourceAllocations;
            escalationRateBaseDate = data.EscalationRateBaseDate;

            BeginUpdateAssignments(settingsChanged ? InvalidateTaskType.All : InvalidateTaskType.None);
        }
    }
}
