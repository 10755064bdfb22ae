/*
 * Base for entities that are not aggregate roots, typed by their identifier.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel
{
	public abstract class DomainEntity<TId> : Entity<TId>
	{
		protected DomainEntity(TId id)
			: base(id)
		{
		}
	}
}
