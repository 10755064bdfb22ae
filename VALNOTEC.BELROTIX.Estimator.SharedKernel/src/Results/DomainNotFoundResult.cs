/*
 * Result showing that no entity exists for the given id.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Results
{
    public sealed class DomainNotFoundResult : IDomainResult
    {
        public readonly EntityId Id;

        public DomainNotFoundResult(EntityId id)
        {
            Id = id;
        }
    }
}
