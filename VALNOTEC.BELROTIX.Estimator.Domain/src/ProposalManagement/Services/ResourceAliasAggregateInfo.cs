/*
 * Pairs a proposal with one of its breakdown structures so alias creation can check them together.
 * Both are required; the setters are private and only the constructor assigns them here.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class ResourceAliasAggregateInfo
    {
        public ResourceAliasAggregateInfo(Proposal proposal, ProposalBreakdownStructure pbs)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            if (pbs == null)
                throw new ArgumentNullException(nameof(pbs));

            this.Proposal = proposal;
            this.PBS = pbs;
        }

        public Proposal Proposal { get; private set; }

        public ProposalBreakdownStructure PBS { get; private set; }
    }
}
