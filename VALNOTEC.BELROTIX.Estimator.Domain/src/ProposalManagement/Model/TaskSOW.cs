/*
 * Models a task's SOW as an aggregate that holds only a task id and an optional size, with no file
 * name. The constructor is private, so instances come from the nested Factory. Create and Import
 * record events, while CreateFrom and CopyFrom record none. GetSnapshot yields a
 * TaskContentSnapshot typed SOW, which is the form CreateFrom reads.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskSOW : AggregateRoot
    {
        private EntityId task;
        private long? size;

        public static class Factory
        {
            /// <summary>
            /// Only task is checked here. The id is passed to the base constructor as given, and
            /// size is always left null.
            /// </summary>
            public static TaskSOW Create(EntityId id, EntityId task)
            {
                if (task == null) { throw new ArgumentNullException("task"); }

                var instance = new TaskSOW(id, task);
                instance.Record(new TaskSOWCreated(instance));

                return instance;
            }

            public static TaskSOW CreateFrom(TaskContentSnapshot snapshot)
            {
                if (snapshot == null) { throw new ArgumentNullException("snapshot"); }

                return new TaskSOW(snapshot.Id,
                                   snapshot.Task,
                                   snapshot.Size);
            }

            public static TaskSOW Import(EntityId id, EntityId task)
            {
                if (task == null) { throw new ArgumentNullException("task"); }

                var instance = new TaskSOW(id, task);
                instance.Record(new TaskSOWImported(instance));

                return instance;
            }

            /// <summary>
            /// Keeps source.Size under a new id and task without recording an event. A null task
            /// still throws from the constructor.
            /// </summary>
            public static TaskSOW CopyFrom(TaskSOW source, EntityId id, EntityId task)
            {
                if (source == null) { throw new ArgumentNullException("source"); }

                return new TaskSOW(id,
                                   task,
                                   source.Size);
            }
        }

        // Suppresses direct instantiation
        private TaskSOW(EntityId id, EntityId task, long? size = null) : base(id)
        {
            this.task = task ?? throw new ArgumentNullException("task");
            this.size = size;
        }

        public EntityId Task => task;
        public long? Size => size;

        /// <summary>
        /// Unlike the attachment snapshots, this one carries no FileName.
        /// </summary>
        public TaskContentSnapshot GetSnapshot()
        {
            return new TaskContentSnapshot
            {
                Id = id,
                Task = task,
                Type = ContentType.SOW,
                Size = size
            };
        }

    }
}
