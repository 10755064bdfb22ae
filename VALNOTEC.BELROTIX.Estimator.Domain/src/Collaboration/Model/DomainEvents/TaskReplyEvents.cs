/*
 * Defines two domain events for adding or removing a reply on a task comment. Both derive directly
 * from DomainEvent and carry only the comment and the reply, with no user name, source id or
 * proposal.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents {
    public class TaskReplyAdded : DomainEvent {
        /// <summary>
        /// Comment is checked before reply, so if both are null the exception names comment;
        /// TaskReplyRemoved applies the same order.
        /// </summary>
        public TaskReplyAdded(TaskComment comment, TaskReply reply) {
            if (comment == null)
                throw new ArgumentNullException(nameof(comment));
            if (reply == null)
                throw new ArgumentNullException(nameof(reply));
            Comment = comment;
            Reply = reply;
        }
        public TaskComment Comment { get; private set; }

        public TaskReply Reply { get; private set; }
    }

    public class TaskReplyRemoved : DomainEvent {
        public TaskReplyRemoved(TaskComment comment, TaskReply reply) {
            if (comment == null)
                throw new ArgumentNullException(nameof(comment));
            if (reply == null)
                throw new ArgumentNullException(nameof(reply));
            Comment = comment;
            Reply = reply;
        }
        public TaskComment Comment { get; private set; }

        public TaskReply Reply { get; private set; }
    }
}
