/*
 * Reports that a task's duration offset and value fall outside its proposal. One constructor
 * serves a new task and the other an existing task, and both validate through Initialize.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskDurationOutsideOfProposalDurationException : TaskDurationException
    {
        /// <summary>
        /// No task is passed, so IsNewTask is true.
        /// </summary>
        public TaskDurationOutsideOfProposalDurationException(Proposal proposal, DurationOffset offset, DurationValue value)
        {
            this.Initialize(proposal, offset, value);
        }

        /// <summary>
        /// base(task) runs first, so a null task throws before the other arguments are checked.
        /// </summary>
        public TaskDurationOutsideOfProposalDurationException(Proposal proposal, Task task, DurationOffset offset, DurationValue value) : base(task)
        {
            this.Initialize(proposal, offset, value);
        }

        public Proposal Proposal { get; private set; }
        public DurationOffset Offset { get; private set; }
        public DurationValue Value { get; private set; }

        /// <summary>
        /// Proposal, offset and value are all required. The message is fixed text, and these values
        /// are kept for callers that need the details.
        /// </summary>
        private void Initialize(Proposal proposal, DurationOffset offset, DurationValue value)
        {
            if (proposal == null) { throw new ArgumentNullException(nameof(proposal)); }
            if (offset == null) { throw new ArgumentNullException(nameof(offset)); }
            if (value == null) { throw new ArgumentNullException(nameof(value)); }

            Proposal = proposal;
            Offset = offset;
            Value = value;
        }

        protected override string GetReason()
        {
            return "Duration is outside of Proposal.";
        }
    }
}
