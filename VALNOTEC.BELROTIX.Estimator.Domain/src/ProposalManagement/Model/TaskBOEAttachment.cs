/*
 * Models a task's BOE file attachment as an aggregate that holds a task id, a file name and an
 * optional size. The constructor is private, so instances come only from the nested Factory.
 * Create, Import and CopyFrom each record their own domain event, while CreateFrom rebuilds an
 * instance from a snapshot without recording one. GetSnapshot produces the snapshot that
 * CreateFrom reads back, and DeleteAsync runs a caller callback before it records the deletion.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskBOEAttachment : AggregateRoot
    {
        private EntityId task;
        private string fileName;
        private long? size;

        public static class Factory
        {
            /// <summary>
            /// A null id, task or fileName throws before any instance exists, and size may stay
            /// null. The event is recorded only after construction succeeds, so a failed call
            /// leaves no event.
            /// </summary>
            public static TaskBOEAttachment Create(EntityId id, EntityId task, string fileName, long? size = null)
            {
                if (id == null) { throw new ArgumentNullException("id"); }
                if (task == null) { throw new ArgumentNullException("task"); }
                if (fileName == null) { throw new ArgumentNullException("fileName"); }

                var instance = new TaskBOEAttachment(id, task, fileName, size);
                instance.Record(new TaskBOEAttachmentCreated(instance));

                return instance;
            }

            /// <summary>
            /// Restores the stored values as they are and records no event, unlike the other three
            /// factory methods.
            /// </summary>
            public static TaskBOEAttachment CreateFrom(TaskAttachmentContentSnapshot snapshot)
            {
                if (snapshot == null) { throw new ArgumentNullException("snapshot"); }

                return new TaskBOEAttachment(snapshot.Id,
                                             snapshot.Task,
                                             snapshot.FileName,
                                             snapshot.Size);
            }


            /// <summary>
            /// Makes the same checks as Create, but size has no default and must be passed, even as
            /// null. The event recorded is TaskBOEAttachmentImported.
            /// </summary>
            public static TaskBOEAttachment Import(EntityId id, EntityId task, string fileName, long? size)
            {
                if (id == null) { throw new ArgumentNullException("id"); }
                if (task == null) { throw new ArgumentNullException("task"); }
                if (fileName == null) { throw new ArgumentNullException("fileName"); }

                var instance = new TaskBOEAttachment(id, task, fileName, size);
                instance.Record(new TaskBOEAttachmentImported(instance));

                return instance;
            }

            /// <summary>
            /// The copy gets a new id and task but takes FileName and Size from source. The
            /// recorded event carries both the source and the new instance.
            /// </summary>
            public static TaskBOEAttachment CopyFrom(TaskBOEAttachment source, EntityId id, EntityId task)
            {
                if (id == null) { throw new ArgumentNullException("id"); }
                if (task == null) { throw new ArgumentNullException("task"); }
                if (source == null) { throw new ArgumentNullException("source"); }

                var instance = new TaskBOEAttachment(id, task, source.FileName, source.Size);
                instance.Record(new TaskBOEAttachmentCopied(source, instance));

                return instance;
            }
        }

        // Suppresses direct instantiation
        private TaskBOEAttachment(EntityId id, EntityId task, string fileName, long? size = null) : base(id)
        {
            this.task = task ?? throw new ArgumentNullException("task");
            this.fileName = fileName ?? throw new ArgumentNullException("fileName");
            this.size = size;
        }

        public EntityId Task => task;
        public string FileName => fileName;
        public long? Size => size;

        /// <summary>
        /// Id comes from the base class field id. Type is fixed to BOE, which is what separates
        /// this snapshot from a TaskSOWAttachment one.
        /// </summary>
        public TaskAttachmentContentSnapshot GetSnapshot()
        {
            return new TaskAttachmentContentSnapshot
            {
                Id = id,
                Task = task,
                Type = ContentType.BOE,
                FileName = fileName,
                Size = size
            };
        }

        /// <summary>
        /// Awaits onDelete before recording TaskBOEAttachmentDeleted, so if the callback throws, no
        /// deletion event is recorded. A null callback is skipped and the event is still recorded.
        /// </summary>
        public static async System.Threading.Tasks.Task DeleteAsync(TaskBOEAttachment boeAttachment, Func<TaskBOEAttachment, System.Threading.Tasks.Task> onDelete)
        {
            if (boeAttachment == null) { throw new ArgumentNullException("boeAttachment"); }

            if (onDelete != null) { await onDelete(boeAttachment); }

            boeAttachment.Record(new TaskBOEAttachmentDeleted(boeAttachment));
        }
    }
}
