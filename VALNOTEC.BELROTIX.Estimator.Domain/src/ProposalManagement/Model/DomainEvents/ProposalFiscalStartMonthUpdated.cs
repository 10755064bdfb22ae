/*
 * Domain event carrying a proposal and its fiscal start month as an unvalidated string; neither
 * argument is null-checked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalFiscalStartMonthUpdated : DomainEvent
    {
        public ProposalFiscalStartMonthUpdated(Proposal proposal, string fiscalStartMonth) {
            this.Proposal = proposal;
            this.FiscalStartMonth = fiscalStartMonth;
        }

        public Proposal Proposal { get; private set; }
        public string FiscalStartMonth { get; private set; }
    }
}
