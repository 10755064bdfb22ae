/*
 * Records the deletion of a task comment, carrying the deleted comment.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class TaskCommentDeleted : DomainEvent
    {
        public TaskComment Comment { get; private set; }

        /// <summary>
        /// A null comment throws ArgumentNullException, so Comment is never null on a constructed
        /// event.
        /// </summary>
        public TaskCommentDeleted(TaskComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            Comment = comment;
        }
    }
}
