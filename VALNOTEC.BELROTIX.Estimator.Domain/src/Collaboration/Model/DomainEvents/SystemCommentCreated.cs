/*
 * Records the creation of a system comment, carrying the new comment.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public class SystemCommentCreated : DomainEvent
    {
        public SystemComment Comment { get; private set; }

        /// <summary>
        /// A null comment throws ArgumentNullException, so Comment is never null on a constructed
        /// event.
        /// </summary>
        public SystemCommentCreated(SystemComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            Comment = comment;
        }
    }
}
