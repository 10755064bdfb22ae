/*
 * Makes an aggregate root whose identity is an EntityId, adding a check that rejects a null
 * identifier.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel
{
	using System;

	using ValueObjects;

    public abstract class AggregateRoot : AggregateRoot<EntityId>
    {
        protected AggregateRoot(EntityId id)
            : base(id)
        {
        }

        /// <summary>
        /// Throws ArgumentNullException for a null id; any non-null EntityId passes.
        /// </summary>
        protected override void Validate(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }
        }
    }
}
