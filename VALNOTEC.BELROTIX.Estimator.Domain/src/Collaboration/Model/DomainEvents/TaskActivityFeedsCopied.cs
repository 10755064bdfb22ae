/*
 * Wraps a set of TaskActivityFeedCopied events in one batch event, passing the sequence unchanged
 * to BatchDomainEvent.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class TaskActivityFeedsCopied : BatchDomainEvent
    {
        public TaskActivityFeedsCopied(IEnumerable<TaskActivityFeedCopied> innerEvents) : base(innerEvents)
        {
        }
    }
}
