using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Events
{
    public abstract class BatchDomainEvent<T> : DomainEvent where T : class
    {
        private List<T> items;

        public BatchDomainEvent() : base()
        {
            items = new List<T>();
        }

        /// <summary>
        /// Add new item to the list
        /// </summary>
        /// <param name="item">Item to be added</param>
        public void Add(T item) => items.Add(item);

        public IEnumerable<T> GetItems() => items;
    }

    public abstract class BatchDomainEvent : DomainEvent
    {
        public BatchDomainEvent(IEnumerable<DomainEvent> innerEvents) : base()
        {
            InnerEvents = innerEvents;
        }

        /// <summary>
        /// Events grouped by this batch
        /// </summary>
        public IEnumerable<DomainEvent> InnerEvents { get; private set; }
    }
}
