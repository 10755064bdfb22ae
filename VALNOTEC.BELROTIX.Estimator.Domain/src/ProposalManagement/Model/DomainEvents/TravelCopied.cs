/*
 * Domain event for a copied travel item, holding both the source travel and the target copy, each
 * set once by the constructor.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelCopied : DomainEvent
    {
        public TravelCopied(Travel source, Travel target)
        {
            Source = source;
            Target = target;
        }

        public Travel Source { get; private set; }
        public Travel Target { get; private set; }
    }
}
