/*
 * Pairs a task with its proposal, rejecting nulls and any task whose Proposal id differs from the
 * proposal's Id.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskConstraintInfo
    {
        public TaskConstraintInfo(Proposal proposal, Task task)
        {
            if (proposal == null) { throw new ArgumentNullException(nameof(proposal)); }
            if (task == null) { throw new ArgumentNullException(nameof(task)); }
            if (task.Proposal != proposal.Id) { throw new ArgumentException("Invalid Task or Proposal"); }

            Proposal = proposal;
            Task = task;
        }

        /// <summary>
        /// Private setters keep the checked pair fixed after construction.
        /// </summary>
        public Proposal Proposal { get; private set; }
        public Task Task { get; private set; }
    }
}
