using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Events
{
    public sealed class EmptyEventRecorder : IDomainEventRecorder
    {
        /// <summary>
        /// Represents an empty static instance
        /// </summary>
        public static readonly IDomainEventRecorder Instance = new EmptyEventRecorder();

        private EmptyEventRecorder() { }

        /// <summary>
        /// Not suported
        /// </summary>
        /// <param name="event"></param>
        public void Record(DomainEvent @event) => throw new InvalidOperationException();

        /// <summary>
        /// Not suported
        /// </summary>
        /// <param name="collection"></param>
        public void RecordRange(IEnumerable<DomainEvent> collection) => throw new InvalidOperationException();

        /// <summary>
        /// Empty events
        /// </summary>
        /// <returns></returns>
        public IEnumerable<DomainEvent> GetEvents() => new DomainEvent[0];

        /// <summary>
        /// Not suported
        /// </summary>
        public void Clear() => throw new InvalidOperationException();
    }
}
