/*
 * Domain event for an imported PBSBOE. The constructor keeps the reference as passed, null
 * included.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class PBSBOEImported : DomainEvent
    {
        public PBSBOEImported(PBSBOE pbsBOE)
        {
            PBSBOE = pbsBOE;
        }
        public PBSBOE PBSBOE { get; private set; }
    }
}
