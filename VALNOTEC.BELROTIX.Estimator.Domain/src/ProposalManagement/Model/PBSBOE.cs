namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    using System;
    using Data.Proposal;
    using DomainEvents;
    using SharedKernel;
    using SharedKernel.ValueObjects;

    /// <summary>
    ///     This class represent the BOE. A BOE is a Binary file that will be stored on the server.
    /// </summary>
    public sealed class PBSBOE : AggregateRoot
    {
        /// <summary>
        /// The owning breakdown structure; required by the constructor, so it is never null.
        /// </summary>
        private EntityId pbs;

        /// <summary>
        /// Null means the size is unknown; Create and Import never set it, only CreateFrom and
        /// CopyFrom do.
        /// </summary>
        private long? size;

        private PBSBOE(
            EntityId id,
            EntityId pbs,
            long? size = null)
            : base(id)
        {
            // This check also covers CreateFrom and CopyFrom, which do not check pbs themselves.
            this.pbs = pbs ?? throw new ArgumentNullException(nameof(pbs));
            this.size = size;
        }

        /// <summary>
        ///     Factory class for <see cref="PBSBOE" />
        /// </summary>
        public static class Factory
        {
            /// <summary>
            ///     Create a <see cref="PBSBOE" />
            /// </summary>
            /// <param name="id">An <see cref="EntityId" /></param>
            /// <param name="pbs">An <see cref="EntityId" /></param>
            /// <returns><see cref="PBSBOE" /></returns>
            public static PBSBOE Create(
                EntityId id,
                EntityId pbs)
            {
                if (pbs == null)
                {
                    throw new ArgumentNullException(nameof(pbs));
                }

                var newContent = new PBSBOE(id, pbs);
                // Recorded after construction so that the event carries a fully built entity.
                newContent.Record(new PBSBOECreated(newContent));
                return newContent;
            }

            /// <summary>
            ///     Create a <see cref="PBSBOE" /> from a snapshot
            /// </summary>
            /// <param name="snapshot">A <see cref="PBSContentSnapshot" /></param>
            /// <returns><see cref="PBSBOE" /></returns>
            public static PBSBOE CreateFrom(PBSContentSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                // Rehydrating from storage records no event, unlike Create and Import.
                return new PBSBOE(
                    snapshot.Id,
                    snapshot.PBS,
                    snapshot.Size);
            }

            /// <summary>
            ///     Create a <see cref="PBSBOE" /> during catalog importation
            /// </summary>
            /// <param name="id">An <see cref="EntityId" /></param>
            /// <param name="pbs">An <see cref="EntityId" /></param>
            /// <returns><see cref="PBSBOE" /></returns>
            public static PBSBOE Import(
                EntityId id,
                EntityId pbs)
            {
                if (pbs == null)
                {
                    throw new ArgumentNullException(nameof(pbs));
                }

                var newContent = new PBSBOE(id, pbs);
                // A separate event from PBSBOECreated, so handlers can tell an import from a new
                // creation.
                newContent.Record(new PBSBOEImported(newContent));
                return newContent;
            }

            /// <summary>
            ///     Copy a <see cref="PBSBOE" />.
            /// </summary>
            /// <param name="source">The source <see cref="PBSBOE" />.</param>
            /// <param name="id">An <see cref="EntityId" />.</param>
            /// <param name="pbs">The <see cref="EntityId" /> of the <see cref="ProposalBreakdownStructure" />.</param>
            /// <returns>A <see cref="PBSBOE" />.</returns>
            public static PBSBOE CopyFrom(
                PBSBOE source,
                EntityId id,
                EntityId pbs)
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }

                // The copy keeps the source size but gets its own id and owner, and records no
                // event.
                return new PBSBOE(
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
            // The type tag is what tells a BOE snapshot apart from a SOW snapshot, since both
            // share PBSContentSnapshot.
            return new PBSContentSnapshot
                   {
                       Id = this.id,
                       PBS = this.pbs,
                       Type = ContentType.BOE,
                       Size = this.size
                   };
        }
    }
}
