/*
 * Domain event carrying a newly created access tag; the constructor stores the tag as given,
 * without a null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class AccessTagCreated : DomainEvent
    {
        public AccessTagCreated(AccessTag accessTag) =>
            AccessTag = accessTag;

        public AccessTag AccessTag { get; private set; }
    }
}
