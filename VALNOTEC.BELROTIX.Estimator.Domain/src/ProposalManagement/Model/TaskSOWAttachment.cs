/*
 * Models a task's SOW file attachment as an aggregate that holds a task id, a file name and an
 * optional size. It can be built only through the nested Factory, because the constructor is
 * private. Create, Import and CopyFrom each record a distinct event, while CreateFrom rebuilds an
 * instance from a snapshot silently. GetSnapshot produces what CreateFrom reads back, and
 * DeleteAsync awaits a caller callback before recording the deletion.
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
    public sealed class TaskSOWAttachment : AggregateRoot
    {
        private EntityId task;
        private string fileName;
        private long? size;

        public static class Factory
        {
            /// <summary>
            /// A null id, task or fileName throws before construction, and size may stay null.
            /// TaskSOWAttachmentCreated is recorded only once the instance exists.
            /// </summary>
            public static TaskSOWAttachment Create(EntityId id, EntityId task, string fileName, long? size = null)
            {
                if (id == null) { throw new ArgumentNullException("id"); }
                if (task == null) { throw new ArgumentNullException("task"); }
                if (fileName == null) { throw new ArgumentNullException("fileName"); }

                var instance = new TaskSOWAttachment(id, task, fileName, size);
                instance.Record(new TaskSOWAttachmentCreated(instance));

                return instance;
            }

            /// <summary>
            /// Restores the stored values without recording any event. The constructor still
            /// rejects a snapshot with a null Task or FileName.
            /// </summary>
            public static TaskSOWAttachment CreateFrom(TaskAttachmentContentSnapshot snapshot)
            {
                if (snapshot == null) { throw new ArgumentNullException("snapshot"); }

                return new TaskSOWAttachment(snapshot.Id,
                                             snapshot.Task,
                                             snapshot.FileName,
                                             snapshot.Size);
            }


            /// <summary>
            /// Makes the same checks as Create, and size defaults to null. The recorded event is
            /// TaskSOWAttachmentImported.
            /// </summary>
            public static TaskSOWAttachment Import(EntityId id, EntityId task, string fileName, long? size = null)
            {
                if (id == null) { throw new ArgumentNullException("id"); }
                if (task == null) { throw new ArgumentNullException("task"); }
                if (fileName == null) { throw new ArgumentNullException("fileName"); }

                var instance = new TaskSOWAttachment(id, task, fileName, size);
                instance.Record(new TaskSOWAttachmentImported(instance));

                return instance;
            }

            /// <summary>
            /// The copy gets a new id and task but takes FileName and Size from source. The
            /// recorded event carries both the source and the new instance.
            /// </summary>
            public static TaskSOWAttachment CopyFrom(TaskSOWAttachment source, EntityId id, EntityId task)
            {
                if (id == null) { throw new ArgumentNullException("id"); }
                if (task == null) { throw new ArgumentNullException("task"); }
                if (source == null) { throw new ArgumentNullException("source"); }

                var instance = new TaskSOWAttachment(id, task, source.FileName, source.Size);
                instance.Record(new TaskSOWAttachmentCopied(source, instance));

                return instance;
            }
        }

        // Suppresses direct instantiation
        private TaskSOWAttachment(EntityId id, EntityId task, string fileName, long? size = null) : base(id)
        {
            this.task = task ?? throw new ArgumentNullException("task");
            this.fileName = fileName ?? throw new ArgumentNullException("fileName");
            this.size = size;
        }

        public EntityId Task => task;
        public string FileName => fileName;
        public long? Size => size;

        /// <summary>
        /// Type is fixed to SOW, the same tag TaskSOW uses, though this snapshot is a
        /// TaskAttachmentContentSnapshot that carries FileName.
        /// </summary>
        public TaskAttachmentContentSnapshot GetSnapshot()
        {
            return new TaskAttachmentContentSnapshot
            {
                Id = id,
                Task = task,
                Type = ContentType.SOW,
                FileName = fileName,
                Size = size
            };
        }

        /// <summary>
        /// Awaits onDelete before recording TaskSOWAttachmentDeleted, so if the callback throws, no
        /// deletion event is recorded. A null callback is skipped and the event is still recorded.
        /// </summary>
        public static async System.Threading.Tasks.Task DeleteAsync(TaskSOWAttachment sowAttachment, Func<TaskSOWAttachment, System.Threading.Tasks.Task> onDelete)
        {
            if (sowAttachment == null) { throw new ArgumentNullException("sowAttachment"); }

            if (onDelete != null) { await onDelete(sowAttachment); }

            sowAttachment.Record(new TaskSOWAttachmentDeleted(sowAttachment));
        }
    }
}
