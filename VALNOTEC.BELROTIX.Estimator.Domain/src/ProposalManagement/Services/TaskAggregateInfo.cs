/*
 * Bundles the proposal and the breakdown structure a task is created under, rejecting null for
 * either, so the task creation service receives both as one argument that is never half empty.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class TaskAggregateInfo
    {
        public TaskAggregateInfo(Proposal proposal, ProposalBreakdownStructure pbs)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            if (pbs == null)
                throw new ArgumentNullException(nameof(pbs));

            Proposal = proposal;
            PBS = pbs;
        }

        public Proposal Proposal { get; private set; }
        public ProposalBreakdownStructure PBS { get; private set; }
    }
}
