namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using System;
    using System.Threading.Tasks;
    using Data.Proposal;
    using DomainEvents;
    using SharedKernel;
    using SharedKernel.ValueObjects;

    /// <summary>
    ///     This class represent the BOE Attachment.
    /// </summary>
    public sealed class PBSBOEAttachment : AggregateRoot
    {
        /// <summary>
        /// Required, like fileName; both are checked again in the constructor, which also covers
        /// CreateFrom.
        /// </summary>
        private EntityId proposalBreakdownStructure;

        private string fileName;

        /// <summary>
        /// Optional; Create and Import pass it through as given, so it may be null.
        /// </summary>
        private long? size;

        private PBSBOEAttachment(
            EntityId id,
            EntityId proposalBreakdownStructure,
            string fileName,
            long? size = null)
            : base(id)
        {
            this.proposalBreakdownStructure = proposalBreakdownStructure ?? throw new ArgumentNullException(nameof(proposalBreakdownStructure));
            // An empty file name is accepted; only null is refused.
            this.fileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            this.size = size;
        }

        /// <summary>
        ///     Factory class for <see cref="PBSBOEAttachment" />.
        /// </summary>
        public static class Factory
        {
            /// <summary>
            ///     Create a <see cref="PBSBOEAttachment" />.
            /// </summary>
            /// <param name="id">An <see cref="EntityId" />.</param>
            /// <param name="proposalBreakdownStructure">An <see cref="EntityId" />.</param>
            /// <param name="fileName">The file mame.</param>
            /// <param name="size">The size</param>
            /// <returns>A <see cref="PBSBOEAttachment" />.</returns>
            public static PBSBOEAttachment Create(
                EntityId id,
                EntityId proposalBreakdownStructure,
                string fileName,
                long? size = null)
            {
                // The constructor does not check id, so id is checked in this factory method.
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

                var newContent = new PBSBOEAttachment(id, proposalBreakdownStructure, fileName, size);
                // The event is recorded on the new instance, which holds the id, owner, file name
                // and size already set.
                newContent.Record(new PBSBOEAttachmentCreated(newContent));
                return newContent;
            }

            /// <summary>
            ///     Create a <see cref="PBSBOEAttachment" /> from a snapshot.
            /// </summary>
            /// <param name="snapshot">A <see cref="PBSAttachmentContentSnapshot" />.</param>
            /// <returns>A new <see cref="PBSBOEAttachment" />.</returns>
            public static PBSBOEAttachment CreateFrom(PBSAttachmentContentSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                // Rehydrating records no event, and a null snapshot PBS or FileName is still
                // refused by the constructor.
                return new PBSBOEAttachment(
                    snapshot.Id,
                    snapshot.PBS,
                    snapshot.FileName,
                    snapshot.Size);
            }

            /// <summary>
            ///     Create a <see cref="PBSBOEAttachment" /> during catalog importation.
            /// </summary>
            /// <param name="id">An <see cref="EntityId" />.</param>
            /// <param name="pbs">An <see cref="EntityId" />.</param>
            /// <param name="fileName">The file mame.</param>
            /// <param name="size">The size</param>
            /// <returns>A <see cref="PBSBOEAttachment" />.</returns>
            public static PBSBOEAttachment Import(
                EntityId id,
                EntityId pbs,
                string fileName,
                long? size)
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

                var newContent = new PBSBOEAttachment(id, pbs, fileName, size);
                // Recorded as an import, not a creation, so handlers can react to the two cases
                // differently.
                newContent.Record(new PBSBOEAttachmentImported(newContent));
                return newContent;
            }

            /// <summary>
            ///     Copy a <see cref="PBSBOEAttachment" />.
            /// </summary>
            /// <param name="source">The source <see cref="PBSBOEAttachment" />.</param>
            /// <param name="id">An <see cref="EntityId" />.</param>
            /// <param name="pbs">The <see cref="EntityId" /> of the <see cref="ProposalBreakdownStructure" />.</param>
            /// <returns>A <see cref="PBSBOEAttachment" />.</returns>
            public static PBSBOEAttachment CopyFrom(
                PBSBOEAttachment source,
                EntityId id,
                EntityId pbs)
            {
                // All three arguments are checked before the source is read.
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

                // The file name and size come from the source; no event is recorded for the copy.
                return new PBSBOEAttachment(
                    id,
                    pbs,
                    source.FileName,
                    source.Size);
            }
        }

        /// <summary>
        ///     The <see cref="ProposalBreakdownStructure" /> identifier.
        /// </summary>
        public EntityId ProposalBreakdownStructure => this.proposalBreakdownStructure;

        /// <summary>
        ///     The BOE file name.
        /// </summary>
        public string FileName => this.fileName;

        /// <summary>
        ///     The content size.
        /// </summary>
        public long? Size => this.size;

        /// <summary>
        ///     Get the snapshot.
        /// </summary>
        /// <returns>A <see cref="PBSAttachmentContentSnapshot" />.</returns>
        public PBSAttachmentContentSnapshot GetSnapshot()
        {
            return new PBSAttachmentContentSnapshot
                   {
                       Id = this.id,
                       PBS = this.proposalBreakdownStructure,
                       Type = ContentType.BOE,
                       FileName = this.fileName,
                       Size = this.size
                   };
        }

        /// <summary>
        ///     Delete a <see cref="PBSBOEAttachment" />.
        /// </summary>
        /// <param name="boeAttachment">The <see cref="PBSBOEAttachment" /> to delete.</param>
        /// <param name="onDelete">
        ///     A callback invoked by the method.
        ///     You must take care of repositories operations in this method.
        /// </param>
        /// <returns>The <see cref="Task" />.</returns>
        public static async System.Threading.Tasks.Task DeleteAsync(
            PBSBOEAttachment boeAttachment,
            Func<PBSBOEAttachment, System.Threading.Tasks.Task> onDelete)
        {
            // onDelete may be null, in which case only the deletion event is recorded.
            if (boeAttachment == null)
            {
                throw new ArgumentNullException(nameof(boeAttachment));
            }

            // The callback runs to completion first; if it throws, no deletion event is recorded.
            await (onDelete?.Invoke(boeAttachment) ?? System.Threading.Tasks.Task.CompletedTask);

            // Recorded after the repository work, so the event marks a deletion that has already
            // gone through.
            boeAttachment.Record(new PBSBOEAttachmentDeleted(boeAttachment));
        }
    }
}
