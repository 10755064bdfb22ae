/*
 * Collects domain events so they can be read back and then cleared.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Events
{
    public interface IDomainEventRecorder
    {
        void Record(DomainEvent @event);

        IEnumerable<DomainEvent> GetEvents();

        void Clear();
    }
}
