/*
 * Domain event for a created PBSSOW. It stores the given reference behind a private setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class PBSSOWCreated : DomainEvent
    {
        public PBSSOWCreated(PBSSOW pbsSOW)
        {
            PBSSOW = pbsSOW;
        }
        public PBSSOW PBSSOW { get; private set; }
    }
}
