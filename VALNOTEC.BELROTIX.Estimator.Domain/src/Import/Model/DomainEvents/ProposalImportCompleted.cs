/*
 * Domain event carrying the proposal an import finished on and its ImportReport, without a source
 * proposal name.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model.DomainEvents
{
    public sealed class ProposalImportCompleted : DomainEvent
    {
        public ProposalImportCompleted(Proposal proposal, ImportReport report)
        {
            Proposal = proposal;
            Report = report;
        }

        public Proposal Proposal { get; private set; }
        public ImportReport Report { get; private set; }
    }
}
