/*
 * Domain event carrying the access tag that was deleted; the tag is stored as given, with no null
 * check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class AccessTagDeleted : DomainEvent
    {
        public AccessTagDeleted(AccessTag accessTag) =>
            AccessTag = accessTag;

        public AccessTag AccessTag { get; private set; }
    }
}
