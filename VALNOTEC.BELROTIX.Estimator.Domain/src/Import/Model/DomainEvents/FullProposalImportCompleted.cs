/*
 * Domain event carrying the target proposal, the name of the proposal imported from, and the
 * import report; none of the arguments are checked for null.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model.DomainEvents
{
    public sealed class FullProposalImportCompleted : DomainEvent
    {
        public FullProposalImportCompleted(Proposal proposal, ProposalName fromProposal, ImportReport report)
        {
            Proposal = proposal;
            FromProposal = fromProposal;
            Report = report;
        }

        public Proposal Proposal { get; private set; }
        public ProposalName FromProposal { get; private set; }
        public ImportReport Report { get; private set; }
    }
}
