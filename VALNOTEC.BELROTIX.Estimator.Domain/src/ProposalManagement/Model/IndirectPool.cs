using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// <c>IndirectPool</c> Entity class.
    /// </summary>
    public sealed class IndirectPool : DataBaseEntity
    {
        /// <summary>
        /// <c>IndirectPool</c> description.
        /// </summary>
        private StandardText description;

        /// <summary>
        /// Construct a new instance of <c>IndirectPool</c>
        /// </summary>
        /// <param name="id">IndirectPool identifier.</param>
        /// <param name="name">IndirectPool name.</param>
        /// <param name="description">IndirectPool description.</param>
        /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
        private IndirectPool(EntityId id
            , StandardName name
            , StandardText description)
            : base(id, name)
        {
            // The description is optional; null is allowed here and kept as a null value in the
            // snapshot.
            this.description = description;
        }

        /// <summary>
        /// Gets the <c>IndirectPool</c> description
        /// </summary>
        public StandardText Description { get => description; }

        /// <summary>
        /// Sync internal informations
        /// </summary>
        /// <param name="description"></param>
        public void Sync(StandardText description)
        {
            // Null is accepted. The change event is raised on every call, even when nothing
            // differs.
            this.description = description;
            RaiseOnChanged();
        }

        /// <summary>
        /// Retrieves a <c>IndirectPoolSnapshot</c> containing the persistente informations of this indirect pool.
        /// </summary>
        /// <returns>A <c>IndirectPoolSnapshot</c> object.</returns>
        public IndirectPoolSnapshot GetSnapshot()
        {
            return new IndirectPoolSnapshot
            {
                Id = Id.Value,
                Name = Name.Value,
                Description = description?.Value
            };
        }

        /// <summary>
        /// Defines a factory for <c>IndirectPool</c> objects.
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Construct a new instance of <c>IndirectPool</c>.
            /// </summary>
            /// <param name="id">IndirectPool identifier.</param>
            /// <param name="name">IndirectPool name.</param>
            /// <param name="description">IndirectPool description.</param>
            /// <returns>A new instance of <c>IndirectPool</c> entity.</returns>
            /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
            public static IndirectPool Create(EntityId id
                , StandardName name
                , StandardText description)
            {
                return new IndirectPool(id, name, description);
            }

            /// <summary>
            /// Construct a new instance of <c>IndirectPool</c> using pre defined options values.
            /// </summary>
            /// <param name="snapshot">Pre loaded values.</param>
            /// <returns>A new instance of <c>IndirectPool</c> entity.</returns>
            /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
            public static IndirectPool CreateFrom(IndirectPoolSnapshot snapshot)
            {
                if (snapshot == null)
                    throw new ArgumentNullException(nameof(snapshot));

                // Raw snapshot values are passed into the value object parameters through implicit
                // conversions. A null name throws in the base class.
                return new IndirectPool(snapshot.Id
                    , snapshot.Name
                    , snapshot.Description);
            }

            /// <summary>
            /// Construct a new instance of <c>IndirectPool</c> copy of the given source.
            /// </summary>
            /// <param name="source">Source from wich copy.</param>
            /// <param name="relocator">Object for copy operation.</param>
            /// <returns>A new instance of <c>IndirectPool</c> entity.</returns>
            /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
            public static IndirectPool CopyFrom(IndirectPool source, ProposalRelocator relocator)
            {
                if (source == null)
                    throw new ArgumentNullException(nameof(source));

                if (relocator == null)
                    throw new ArgumentNullException(nameof(relocator));

                // The id comes from the indirect pool map of the relocator, so the copy gets that
                // proposal's id; the name and description are shared with the source.
                return new IndirectPool
                    (new EntityId(relocator.SourceData.IndirectPools.Relocate(source.Id.Value))
                    , source.Name
                    , source.Description);
            }
        }
    }

    /// <summary>
    /// Reports a missing indirect pool by name when one is given, and by id otherwise.
    /// </summary>
    public sealed class IndirectPoolNotFoundException : SharedKernel.Exceptions.EstimatorException
    {
        public IndirectPoolNotFoundException(EntityId id)
            : base(null)
        {
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public IndirectPoolNotFoundException(StandardName name)
            : base(null)
        {
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public EntityId Id { get; private set; } = default!;
        public StandardName Name { get; private set; } = default!;

        protected override string GetMessage()
        {
            // Name is used if set; otherwise the id's value is printed.
            return $"Indirect Pool Data '{Name?.Value ?? Id.Value.ToString()}' not found.";
        }
    }
}
