/*
 * Collects deleted activity feeds as id and type pairs in one batch event.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public sealed class ActivityFeedDeletedBatch : BatchDomainEvent<ActivityFeedInfo>
    {
        public ActivityFeedDeletedBatch()
        {

        }

        /// <summary>
        /// The EntityId is cast to a Guid before it is stored.
        /// </summary>
        public void Add(EntityId id, ActivityType type)
        {
            base.Add(new ActivityFeedInfo((Guid)id, type));
        }
    }
}
