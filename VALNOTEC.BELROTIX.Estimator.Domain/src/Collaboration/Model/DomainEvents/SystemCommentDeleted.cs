/*
 * Records the deletion of a system comment, carrying the deleted comment.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class SystemCommentDeleted : DomainEvent
    {
        public SystemComment Comment { get; private set; }

        /// <summary>
        /// A null comment throws ArgumentNullException, so Comment is never null on a constructed
        /// event.
        /// </summary>
        public SystemCommentDeleted(SystemComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            Comment = comment;
        }
    }
}
