/*
 * Domain event carrying a proposal and its fiscal year definition as a plain string. It is stored
 * without validation or null checks.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalFiscalYearDefinitionUpdated : DomainEvent
    {
        public ProposalFiscalYearDefinitionUpdated(Proposal proposal, string fiscalYearDefinition) {
            this.Proposal = proposal;
            this.FiscalYearDefinition = fiscalYearDefinition;
        }

        public Proposal Proposal { get; private set; }
        public string FiscalYearDefinition { get; private set; }
    }
}
