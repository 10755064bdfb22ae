/*
 * Records that a task's activity feed was copied from a source task to a target task.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class TaskActivityFeedCopied : DomainEvent
    {
        public TaskActivityFeed ActivityFeed { get; private set; }

        /// <summary>
        /// Task is the domain type imported from ProposalManagement.Model, not
        /// System.Threading.Tasks.Task, which this file does not import.
        /// </summary>
        public Task FromTask { get; private set; }

        public Task Task { get; private set; }


        /// <summary>
        /// Each argument must be non-null. The checks follow the parameter order, so activityFeed
        /// is reported first when several are null.
        /// </summary>
        public TaskActivityFeedCopied(TaskActivityFeed activityFeed, Task source, Task task)
        {
            ActivityFeed = activityFeed ?? throw new ArgumentNullException(nameof(activityFeed));
            FromTask = source ?? throw new ArgumentNullException(nameof(source));
            Task = task ?? throw new ArgumentNullException(nameof(task));
        }
    }
}
