/*
 * Wraps a set of TaskActivityFeedDeleted events in one batch event; the constructor passes the
 * sequence straight to BatchDomainEvent without checking it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public sealed class MultipleTaskActivityFeedDeleted : BatchDomainEvent
    {
        public MultipleTaskActivityFeedDeleted(IEnumerable<TaskActivityFeedDeleted> innerEvents) : base(innerEvents)
        {
        }
    }
}
