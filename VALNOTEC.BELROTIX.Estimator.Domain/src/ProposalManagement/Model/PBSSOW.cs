namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using System;
    using Data.Proposal;
    using DomainEvents;
    using SharedKernel;
    using SharedKernel.ValueObjects;

    /// <summary>
    ///     This class represent the SOW. A SOW is a Binary file that will be stored on the server.
    /// </summary>
    public sealed class PBSSOW : AggregateRoot
    {
        /// <summary>
        /// The owning breakdown structure; it is required and cannot be null.
        /// </summary>
        private EntityId pbs;

        /// <summary>
        /// Null means the size is unknown; only CreateFrom and CopyFrom set it.
        /// </summary>
        private long? size;

        private PBSSOW(
            EntityId id, 
            EntityId pbs,
            long? size = null)
            : base(id)
        {
            // This guard also covers CreateFrom and CopyFrom, which do not check pbs.
            this.pbs = pbs ?? throw new ArgumentNullException(nameof(pbs));
            this.size = size;
        }

        /// <summary>
        ///     Factory class for <see cref="PBSSOW" />
        /// </summary>
        public static class Factory
        {
            /// <summary>
            ///     Create a <see cref="PBSSOW" />
            /// </summary>
            /// <param name="id">An <see cref="EntityId" /></param>
            /// <param name="pbs">An <see cref="EntityId" /></param>
            /// <returns><see cref="PBSSOW" /></returns>
            public static PBSSOW Create(
                EntityId id,
                EntityId pbs)
            {
                if (pbs == null)
                {
                    throw new ArgumentNullException(nameof(pbs));
                }

                var newContent = new PBSSOW(id, pbs);
                // Recorded after construction, so the event carries a complete entity.
                newContent.Record(new PBSSOWCreated(newContent));
                return newContent;
            }

            /// <summary>
            ///     Create a <see cref="PBSSOW" /> from a snapshot
            /// </summary>
            /// <param name="snapshot">A <see cref="PBSContentSnapshot" /></param>
            /// <returns><see cref="PBSSOW" /></returns>
            public static PBSSOW CreateFrom(PBSContentSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                // Rehydrating from a snapshot raises no event.
                return new PBSSOW(
                    snapshot.Id,
                    snapshot.PBS,
                    snapshot.Size);
            }

            /// <summary>
            ///     Create a <see cref="PBSSOW" /> during catalog importation
            /// </summary>
            /// <param name="id">An <see cref="EntityId" /></param>
            /// <param name="pbs">An <see cref="EntityId" /></param>
            /// <returns><see cref="PBSSOW" /></returns>
            public static PBSSOW Import(
                EntityId id,
                EntityId pbs)
            {
                if (pbs == null)
                {
                    throw new ArgumentNullException(nameof(pbs));
                }

                var newContent = new PBSSOW(id, pbs);
                // A separate import event, so handlers can tell an import apart from a creation.
                newContent.Record(new PBSSOWImported(newContent));
                return newContent;
            }

            /// <summary>
            ///     Copy a <see cref="PBSSOW" />.
            /// </summary>
            /// <param name="source">The source <see cref="PBSSOW" />.</param>
            /// <param name="id">An <see cref="EntityId" />.</param>
            /// <param name="pbs">The <see cref="EntityId" /> of the <see cref="ProposalBreakdownStructure" />.</param>
            /// <returns>A <see cref="PBSSOW" />.</returns>
            public static PBSSOW CopyFrom(
                PBSSOW source,
                EntityId id,
                EntityId pbs)
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }

                // The copy keeps the source size under a new id and owner, and records no event.
                return new PBSSOW(
                    id,
                    pbs,
                    source.size);
            }
        }

        /// <summary>
        ///     The <see cref="ProposalBreakdownStructure" /> identifier.
        /// </summary>
        public EntityId PBS => this.pbs;

        /// <summary>
        ///     The content size.
        /// </summary>
        public long? Size => this.size;

        /// <summary>
        ///     Get the snapshot
        /// </summary>
        /// <returns><see cref="PBSContentSnapshot" /></returns>
        public PBSContentSnapshot GetSnapshot()
        {
            // Tagged SOW so that this snapshot can be told apart from a BOE in the shared
            // PBSContentSnapshot.
            return new PBSContentSnapshot
                   {
                       Id = this.id,
                       PBS = this.pbs,
                       Type = ContentType.SOW,
                       Size = this.size
                   };
        }
    }
}
