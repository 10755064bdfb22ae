using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// <c>Destination</c> Entity class.
    /// </summary>
    public sealed class Destination : DataBaseEntity
    {
        /// <summary>
        /// <c>Destination</c> description.
        /// </summary>
        private StandardText description;

        /// <summary>
        /// Construct a new instance of <c>Destination</c>
        /// </summary>
        /// <param name="id">Destination identifier.</param>
        /// <param name="name">Destination name.</param>
        /// <param name="description">Destination description.</param>
        /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
        private Destination(EntityId id
            , StandardName name
            , StandardText description)
            : base(id, name)
        {
            // The description is optional; null is allowed here and stored as a null value in the
            // snapshot.
            this.description = description;
        }

        /// <summary>
        /// Gets the <c>Destination</c> description
        /// </summary>
        public StandardText Description { get => description; }

        /// <summary>
        /// Sync internal informations
        /// </summary>
        /// <param name="description"></param>
        public void Sync(StandardText description)
        {
            // Null is accepted. The change event is raised even when the description is unchanged.
            this.description = description;
            RaiseOnChanged();
        }

        /// <summary>
        /// Retrieves a <c>DestinationSnapshot</c> containing the persistente informations of this destination.
        /// </summary>
        /// <returns>A <c>DestinationSnapshot</c> object.</returns>
        public DestinationSnapshot GetSnapshot()
        {
            return new DestinationSnapshot
            {
                Id = Id.Value,
                Name = Name.Value,
                Description = description?.Value
            };
        }

        /// <summary>
        /// Defines a factory for <c>Destination</c> objects.
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Construct a new instance of <c>Destination</c>.
            /// </summary>
            /// <param name="id">Destination identifier.</param>
            /// <param name="name">Destination name.</param>
            /// <param name="description">Destination description.</param>
            /// <returns>A new instance of <c>Destination</c> entity.</returns>
            /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
            public static Destination Create(EntityId id
                , StandardName name
                , StandardText description)
            {
                return new Destination(id, name, description);
            }

            /// <summary>
            /// Construct a new instance of <c>Destination</c> using pre defined options values.
            /// </summary>
            /// <param name="snapshot">Pre loaded values.</param>
            /// <returns>A new instance of <c>Destination</c> entity.</returns>
            /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
            public static Destination CreateFrom(DestinationSnapshot snapshot)
            {
                if (snapshot == null)
                    throw new ArgumentNullException(nameof(snapshot));

                // Raw snapshot values are passed straight to the value object parameters, so
                // implicit conversions are assumed. The name still goes through the non-null check
                // in the base class.
                return new Destination(snapshot.Id
                    , snapshot.Name
                    , snapshot.Description);
            }

            /// <summary>
            /// Construct a new instance of <c>Destination</c> copy of the given source.
            /// </summary>
            /// <param name="source">Source from wich copy.</param>
            /// <param name="relocator">Object for copy operation.</param>
            /// <returns>A new instance of <c>Destination</c> entity.</returns>
            /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
            public static Destination CopyFrom(Destination source, ProposalRelocator relocator)
            {
                if (source == null)
                    throw new ArgumentNullException(nameof(source));

                if (relocator == null)
                    throw new ArgumentNullException(nameof(relocator));

                // Only the id is remapped, using the destination map of the relocator; the name
                // and description objects are shared with the source.
                return new Destination
                    (new EntityId(relocator.SourceData.Destinations.Relocate(source.Id.Value))
                    , source.Name
                    , source.Description);
            }
        }
    }

    /// <summary>
    /// Reports a missing destination by name when one is given, and by id otherwise.
    /// </summary>
    public sealed class DestinationNotFoundException : SharedKernel.Exceptions.EstimatorException
    {
        public DestinationNotFoundException(EntityId id)
            : base(null)
        {
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public DestinationNotFoundException(StandardName name)
            : base(null)
        {
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public EntityId Id { get; private set; } = default!;
        public StandardName Name { get; private set; } = default!;

        protected override string GetMessage()
        {
            // Name wins over Id. Exactly one of the two is set, depending on which constructor was
            // used.
            return $"Destination Data '{Name?.Value ?? Id.Value.ToString()}' not found.";
        }
    }
}
