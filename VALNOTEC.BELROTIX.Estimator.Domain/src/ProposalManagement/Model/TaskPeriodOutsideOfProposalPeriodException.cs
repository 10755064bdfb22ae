/*
 * Reports a task period that lies outside its proposal's period, for either a new task (no task
 * given) or an existing one. Both constructors validate through Initialize.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskPeriodOutsideOfProposalPeriodException : TaskDurationException
    {
        public TaskPeriodOutsideOfProposalPeriodException(Proposal proposal, Period period)
        {
            this.Initialize(proposal, period);
        }

        /// <summary>
        /// base(task) throws on a null task before the proposal and period are checked.
        /// </summary>
        public TaskPeriodOutsideOfProposalPeriodException(Proposal proposal, Task task, Period period) : base(task)
        {
            this.Initialize(proposal, period);
        }

        public Proposal Proposal { get; private set; }
        public Period Period { get; private set; }

        /// <summary>
        /// Proposal and period are both required. The reason text is fixed, so callers read these
        /// properties for the details.
        /// </summary>
        private void Initialize(Proposal proposal, Period period)
        {
            if (proposal == null) { throw new ArgumentNullException(nameof(proposal)); }
            if (period == null) { throw new ArgumentNullException(nameof(period)); }

            Proposal = proposal;
            Period = period;
        }

        protected override string GetReason()
        {
            return "Period is outside of Proposal.";
        }
    }
}
