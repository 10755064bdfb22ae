/*
 * Domain event for a created PBSBOE. It stores the given reference behind a private setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class PBSBOECreated : DomainEvent
    {
        public PBSBOECreated(PBSBOE pbsBOE)
        {
            PBSBOE = pbsBOE;
        }
        public PBSBOE PBSBOE { get; private set; }
    }
}
