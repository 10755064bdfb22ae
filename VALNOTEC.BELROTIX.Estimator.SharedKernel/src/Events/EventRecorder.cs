using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Events
{
    public sealed class EventRecorder : IDomainEventRecorder
    {
        private List<DomainEvent> events = new List<DomainEvent>();

        /// <summary>
        /// Record a new domain event
        /// </summary>
        /// <param name="event">Domain event to be recorded </param>
        public void Record(DomainEvent @event)
        {
            events.Add(@event);
        }

        /// <summary>
        /// Record a collection of domain events
        /// </summary>
        /// <param name="collection"></param>
        public void RecordRange(IEnumerable<DomainEvent> collection)
        {
            events.AddRange(collection);
        }

        /// <summary>
        /// Get all recorded events
        /// </summary>
        /// <returns></returns>
        public IEnumerable<DomainEvent> GetEvents()
        {
            return events;
        }

        /// <summary>
        /// Clear recorder event
        /// </summary>
        public void Clear()
        {
            events.Clear();
        }
    }
}
