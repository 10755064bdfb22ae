/*
 * Domain event for an imported PBSSOW. The constructor keeps the reference as passed, null
 * included.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class PBSSOWImported : DomainEvent
    {
        public PBSSOWImported(PBSSOW pbsSOW)
        {
            PBSSOW = pbsSOW;
        }
        public PBSSOW PBSSOW { get; private set; }
    }
}
