/*
 * Records that a task's activity feed was imported, carrying the feed and the task it now belongs
 * to.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class TaskActivityFeedImported : DomainEvent
    {
        public TaskActivityFeed ActivityFeed { get; private set; }

        public Task Task { get; private set; }

        /// <summary>
        /// A null feed or task is rejected with ArgumentNullException. The feed is checked first,
        /// so it is named when both are null.
        /// </summary>
        public TaskActivityFeedImported(TaskActivityFeed activityFeed, Task task)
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
