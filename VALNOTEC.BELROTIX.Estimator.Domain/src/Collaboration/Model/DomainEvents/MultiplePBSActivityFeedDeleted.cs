/*
 * Groups several breakdown-structure activity feed deletion events into one batch event so they
 * can be handled together.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public sealed class MultiplePBSActivityFeedDeleted : BatchDomainEvent
    {
        public MultiplePBSActivityFeedDeleted(IEnumerable<ProposalBreakdownStructureActivityFeedDeleted> innerEvents) : base(innerEvents)
        {
        }
    }
}
