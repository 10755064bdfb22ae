/*
 * Domain event for a fiscal year update on a proposal with discrete estimates. The Increment flag
 * tells which direction the year moved.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalWithDiscreteEstimatesFiscalYearUpdated : DomainEvent
    {
        public ProposalWithDiscreteEstimatesFiscalYearUpdated(Proposal proposal, bool increment) {
            this.Proposal = proposal;
            this.Increment = increment;
        }

        public Proposal Proposal { get; private set; }
        public bool Increment { get; private set; }
    }
}
