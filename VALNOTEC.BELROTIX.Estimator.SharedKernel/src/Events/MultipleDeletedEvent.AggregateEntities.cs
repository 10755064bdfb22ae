/*
 * Domain event for entities deleted from one aggregate, carrying both the aggregate and the
 * removed entities.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Events
{
    public abstract class MultipleDeletedEvent<TAggregate, TEntity> : DomainEvent
        where TAggregate : IDomainEventRecorder
        where TEntity : Entity<EntityId>
    {
        public MultipleDeletedEvent(TAggregate aggregate, TEntity[] deletedItems) : base()
        {
            Aggregate = aggregate;
            DeletedItems = deletedItems;
        }

        public TAggregate Aggregate { get; private set; }
        public TEntity[] DeletedItems { get; private set; }

        /// <summary>
        /// Yields only the aggregate, so event dispatch sees the aggregate's recorded events and
        /// none from the deleted entities; it runs lazily on enumeration.
        /// </summary>
        public IEnumerable<IDomainEventRecorder> GetRecorders()
        {
            yield return Aggregate;
        }
    }
}
