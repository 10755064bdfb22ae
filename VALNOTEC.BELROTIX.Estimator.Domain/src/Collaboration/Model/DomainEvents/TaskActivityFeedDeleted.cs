/*
 * Records the deletion of a task's activity feed, carrying the feed and its task.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public sealed class TaskActivityFeedDeleted : DomainEvent
    {
        public TaskActivityFeed ActivityFeed { get; private set; }

        public Task Task { get; private set; }

        /// <summary>
        /// Both arguments are required, with the feed checked first. Unlike
        /// ProposalActivityFeedDeleted, no timestamp is taken, so Timestamp keeps whatever
        /// DomainEvent gives it.
        /// </summary>
        public TaskActivityFeedDeleted(TaskActivityFeed activityFeed, Task task)
        {
            if (activityFeed == null)
            {
                throw new ArgumentNullException(nameof(activityFeed));
            }

            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            ActivityFeed = activityFeed;
            Task = task;
        }
    }
}
