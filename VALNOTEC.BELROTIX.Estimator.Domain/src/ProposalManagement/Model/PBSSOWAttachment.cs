/*
 * Aggregate for an SOW file attached to a PBS element, holding the element id, the file name and
 * an optional size. Instances are built only through the nested Factory, since the constructor is
 * private. Create, Import and CopyFrom each record their own domain event, while CreateFrom
 * rebuilds from a stored snapshot and records none. GetSnapshot produces the same snapshot type
 * that CreateFrom reads, so state round-trips through storage. DeleteAsync runs a caller callback
 * before recording the deleted event.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using PBSSOWAttachmentSnapshot = VALNOTEC.BELROTIX.Estimator.Data.Proposal.PBSAttachmentContentSnapshot;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class PBSSOWAttachment : AggregateRoot
    {
        /// <summary>
        /// Id of the PBS element that owns this attachment; the constructor requires it to be
        /// non-null.
        /// </summary>
        private EntityId proposalBreakdownStructure;
        private string fileName;
        /// <summary>
        /// Size may be null; it is stored and snapshotted exactly as given.
        /// </summary>
        private long? size;

        private PBSSOWAttachment(EntityId id, EntityId proposalBreakdownStructure, string fileName, long? size = null) : base(id)
        {
            this.proposalBreakdownStructure = proposalBreakdownStructure ?? throw new ArgumentNullException(nameof(proposalBreakdownStructure));
            this.fileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            this.size = size;
        }

        public EntityId ProposalBreakdownStructure => proposalBreakdownStructure;

        public string FileName => fileName;

        public long? Size => size;

        /// <summary>
        /// Type is fixed to ContentType.SOW in the shared attachment snapshot type, and this same
        /// type is what CreateFrom takes back.
        /// </summary>
        public PBSAttachmentContentSnapshot GetSnapshot()
            => new PBSAttachmentContentSnapshot
            {
                Id = id,
                PBS = proposalBreakdownStructure,
                Type = ContentType.SOW,
                FileName = fileName,
                Size = size
            };

        /// <summary>
        /// The onDelete callback is awaited before the deleted event is recorded, so if the
        /// callback throws, no deletion event is recorded on the attachment.
        /// </summary>
        public static async System.Threading.Tasks.Task DeleteAsync(PBSSOWAttachment sowAttachment, Func<PBSSOWAttachment, System.Threading.Tasks.Task> onDelete)
        {
            if (sowAttachment == null)
            {
                throw new ArgumentNullException(nameof(sowAttachment));
            }

            await onDelete?.Invoke(sowAttachment);
            sowAttachment.Record(new PBSSOWAttachmentDeleted(sowAttachment));
        }

        public static class Factory
        {
            /// <summary>
            /// Creates a new attachment and records a created event. All three references are
            /// checked up front, and the constructor repeats the PBS and file-name checks.
            /// </summary>
            public static PBSSOWAttachment Create(EntityId id, EntityId proposalBreakdownStructure, string fileName, long? size = null)
            {
                if (id == null)
                {
                    throw new ArgumentNullException(nameof(id));
                }

                if (proposalBreakdownStructure == null)
                {
                    throw new ArgumentNullException(nameof(proposalBreakdownStructure));
                }

                if (fileName == null)
                {
                    throw new ArgumentNullException(nameof(fileName));
                }

                var attachment = new PBSSOWAttachment(id, proposalBreakdownStructure, fileName, size);

                attachment.Record(new PBSSOWAttachmentCreated(attachment));

                return attachment;
            }

            /// <summary>
            /// Rebuilds an attachment from a stored snapshot without recording any event, so
            /// loading existing data raises nothing. The constructor still rejects a snapshot that
            /// lacks its PBS or file name.
            /// </summary>
            public static PBSSOWAttachment CreateFrom(PBSSOWAttachmentSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                return new PBSSOWAttachment(snapshot.Id, snapshot.PBS, snapshot.FileName, snapshot.Size);
            }

            /// <summary>
            /// Uses the same checks as Create but records an imported event instead of a created
            /// one.
            /// </summary>
            public static PBSSOWAttachment Import(EntityId id, EntityId pbs, string fileName, long? size = null)
            {
                if (id == null)
                {
                    throw new ArgumentNullException(nameof(id));
                }

                if (pbs == null)
                {
                    throw new ArgumentNullException(nameof(pbs));
                }

                if (fileName == null)
                {
                    throw new ArgumentNullException(nameof(fileName));
                }

                var attachment = new PBSSOWAttachment(id, pbs, fileName, size);

                attachment.Record(new PBSSOWAttachmentImported(attachment));

                return attachment;
            }

            /// <summary>
            /// Takes the file name and size from source and places them under a new id and the
            /// given PBS; the copied event carries both the source and the new attachment. For
            /// example, copying an attachment of 'spec.pdf' with size 2048 to PBS B gives a new
            /// attachment on B with 'spec.pdf' and 2048.
            /// </summary>
            public static PBSSOWAttachment CopyFrom(PBSSOWAttachment source, EntityId id, EntityId pbs)
            {
                if (id == null)
                {
                    throw new ArgumentNullException(nameof(id));
                }

                if (pbs == null)
                {
                    throw new ArgumentNullException(nameof(pbs));
                }

                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }

                var newAttachment = new PBSSOWAttachment(id, pbs, source.FileName, source.size);

                newAttachment.Record(new PBSSOWAttachmentCopied(source, newAttachment));

                return newAttachment;
            }
        }
    }
}
