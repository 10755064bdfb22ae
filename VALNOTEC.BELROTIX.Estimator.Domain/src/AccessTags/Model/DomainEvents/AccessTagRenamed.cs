/*
 * Domain event for an access tag rename, holding the tag and the name it had before the change.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.DomainEvents
{
    public sealed class AccessTagRenamed : DomainEvent
    {
        public AccessTagRenamed(AccessTag accessTag, StandardName previous)
        {
            AccessTag = accessTag;
            Previous = previous;
        }

        public AccessTag AccessTag { get; private set; }
        /// <summary>
        /// Read from the tag on each access rather than captured, so it shows whatever name the tag
        /// holds at read time; Previous is fixed at construction.
        /// </summary>
        public StandardName Name => AccessTag.Name;
        public StandardName Previous { get; private set; }
    }
}
