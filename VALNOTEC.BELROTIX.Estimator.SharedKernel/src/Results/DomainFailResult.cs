/*
 * Failure result pairing an entity id with an error message string instead of the exception
 * object.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Results
{
    public sealed class DomainFailResult : IDomainResult
    {
        public readonly EntityId Id;
        public readonly string Exception;

        public DomainFailResult(EntityId id, string exceptionMessage)
        {
            Id = id;
            Exception = exceptionMessage;
        }
    }
}
