/*
 * Records the creation of a task's activity feed, carrying the feed and the task it belongs to.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class TaskActivityFeedCreated : DomainEvent
    {
        public TaskActivityFeed ActivityFeed { get; private set; }

        public Task Task { get; private set; }
        

        /// <summary>
        /// A null feed or task is rejected with ArgumentNullException. The feed is checked first,
        /// so it is named when both are null.
        /// </summary>
        public TaskActivityFeedCreated(TaskActivityFeed activityFeed, Task task)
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
