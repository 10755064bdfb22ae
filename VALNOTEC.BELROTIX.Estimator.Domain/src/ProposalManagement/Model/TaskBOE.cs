/*
 * Models a task's BOE as an aggregate root that links its own id to a task id and an optional
 * size, plus a BOEContent value object wrapping a string. The private constructor is reached
 * through the nested Factory. Create and Import each record a different domain event, CreateFrom
 * rebuilds an instance from a TaskContentSnapshot with no event, and CopyFrom builds a new
 * instance that keeps the source's size. GetSnapshot goes the other way and produces the snapshot
 * that CreateFrom reads.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskBOE : AggregateRoot
    {
        private EntityId task;
        private long? size;

        /// <summary>
        /// The task id is required; size stays null unless a snapshot or copy supplies one.
        /// </summary>
        private TaskBOE(EntityId id,
                      EntityId task,
                      long? size = null)
          : base(id)
        {
            this.task = task ?? throw new ArgumentNullException(nameof(task));
            this.size = size;
        }

        public EntityId Task { get => task; }
        public long? Size { get => size; }

        /// <summary>
        /// Type is always ContentType.BOE. CreateFrom reads Id, Task and Size back, so a round trip
        /// keeps all three fields.
        /// </summary>
        public TaskContentSnapshot GetSnapshot()
        {
            return new TaskContentSnapshot()
            {
                Id = id,
                Task = task,
                Type = ContentType.BOE,
                Size = size
            };
        }

        public static class Factory
        {
            public static TaskBOE Create(EntityId id, EntityId task)
            {
                if (task == null) { throw new ArgumentNullException(nameof(task)); }

                TaskBOE taskboe = new TaskBOE(id, task);

                // The event is recorded on the new instance before it is returned, so callers
                // receive it with the event pending.
                taskboe.Record(new TaskBOECreated(taskboe));

                return taskboe;
            }

            /// <summary>
            /// No event is recorded because existing state is being restored.
            /// </summary>
            public static TaskBOE CreateFrom(TaskContentSnapshot snapshot)
            {
                if (snapshot == null) { throw new ArgumentNullException(nameof(snapshot)); }

                return new TaskBOE(snapshot.Id, snapshot.Task, snapshot.Size);
            }

            public static TaskBOE Import(EntityId id, EntityId task)
            {
                if (task == null) { throw new ArgumentNullException(nameof(task)); }

                TaskBOE taskboe = new TaskBOE(id, task);

                taskboe.Record(new TaskBOEImported(taskboe));

                return taskboe;
            }

            /// <summary>
            /// Only Size is taken from source; id and task are new. A null task throws in the
            /// constructor, and no event is recorded.
            /// </summary>
            public static TaskBOE CopyFrom(TaskBOE source, EntityId id, EntityId task)
            {
                if (source == null) { throw new ArgumentNullException(nameof(source)); }

                TaskBOE taskboe = new TaskBOE(id, task, source.Size);

                return taskboe;
            }
        }
    }

    public sealed class BOEContent : ValueObject<BOEContent>
    {
        public BOEContent(string content)
        {
            this.Content = content;
        }

        public string Content { get; private set; }

        /// <summary>
        /// Returns a new instance and leaves this one unchanged.
        /// </summary>
        public BOEContent Update(string content)
        {
            return new BOEContent(content);
        }

        /// <summary>
        /// Content is the only attribute, so two BOEContent values with the same string compare
        /// equal.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object> { Content };
        }
    }
}
