/*
 * Success result holding the affected aggregate and, when given, one of its entities.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Results
{
    public sealed class DomainSuccessResult : IDomainResult
    {
        public readonly AggregateRoot Aggregate;
        public readonly DomainEntity<EntityId> DomainEntity;

        /// <summary>
        /// The entity defaults to null for operations that affect only the aggregate.
        /// </summary>
        public DomainSuccessResult(AggregateRoot aggregate, DomainEntity<EntityId> domainEntity = null)
        {
            Aggregate = aggregate;
            DomainEntity = domainEntity;
        }
    }
}
