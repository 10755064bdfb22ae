using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public abstract class DataBaseEntity<TId> : DomainEntity<TId>
    {
        protected StandardName name = default!;

        /// <summary>
        /// Construct a new <c>DataBaseEntity<TId></c> object.
        /// </summary>
        /// <param name="id">The entity unique identifier.</param>
        /// <param name="name">The entity unique name.</param>
        protected DataBaseEntity(TId id, StandardName name)
            : base(id)
        {
            // Every entity must have a name; the description in derived types may be null.
            this.name = name ?? throw new ArgumentNullException(nameof(name));
        }

        /// <summary>
        /// Gets the database item name.
        /// </summary>
        public StandardName Name { get => name; }

        /// <summary>
        /// Update database item name.
        /// </summary>
        public void Update(StandardName name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));

            // No change event is raised when the new name equals the current one.
            if (this.name == name)
                return;

            this.name = name;
            RaiseOnChanged();
        }
    }

    public abstract class DataBaseEntity : DataBaseEntity<EntityId>
    {
        /// <summary>
        /// Construct a new <c>DataBaseEntity</c> object.
        /// </summary>
        /// <param name="id">The entity unique identifier.</param>
        /// <param name="name">The entity unique name.</param>
        protected DataBaseEntity(EntityId id, StandardName name)
            : base(id, name)
        {
        }

        /// <summary>
        /// Validate property Id.
        /// </summary>
        /// <param name="id"></param>
        protected override void Validate(EntityId id)
        {
            // Overrides the base id check so that a null id throws ArgumentNullException.
            if (id == null)
                throw new ArgumentNullException(nameof(id));
        }
    }
}
