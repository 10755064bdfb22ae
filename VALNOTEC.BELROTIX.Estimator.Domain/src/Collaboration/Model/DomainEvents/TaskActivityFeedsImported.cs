/*
 * Wraps a set of TaskActivityFeedImported events in one batch event, passing the sequence
 * unchanged to BatchDomainEvent.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class TaskActivityFeedsImported : BatchDomainEvent
    {
        public TaskActivityFeedsImported(IEnumerable<TaskActivityFeedImported> innerEvents) : base(innerEvents)
        {
        }
    }
}
