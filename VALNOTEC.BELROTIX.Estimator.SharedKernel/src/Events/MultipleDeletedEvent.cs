/*
 * Domain event for a group of deleted items that are themselves event recorders.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Events
{
    public abstract class MultipleDeletedEvent<T> : DomainEvent where T : IDomainEventRecorder
    {
        public MultipleDeletedEvent(T[] deletedItems) : base()
        {
            DeletedItems = deletedItems;
        }

        public T[] DeletedItems { get; private set; }

        /// <summary>
        /// Get all related domain event recorders
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IDomainEventRecorder> GetRecorders()
        {
            // Yields each item lazily in array order, so a null array fails only when the result
            // is enumerated.
            foreach (var item in DeletedItems)
                yield return item;
        }
    }
}
