/*
 * Records the creation of a task comment, carrying the new comment.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class TaskCommentCreated : DomainEvent
    {
        public TaskComment Comment { get; private set; }

        /// <summary>
        /// A null comment throws ArgumentNullException, so Comment is never null on a constructed
        /// event.
        /// </summary>
        public TaskCommentCreated(TaskComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            Comment = comment;
        }
    }
}
