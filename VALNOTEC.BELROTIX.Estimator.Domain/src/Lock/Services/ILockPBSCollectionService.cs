/*
 * Declares a batch lock over an array of PBS ids, with the outcome reported as a
 * BatchDomainResult.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    public interface ILockPBSCollectionService
    {
        Task<BatchDomainResult> LockAsync(EntityId[] collection);
    }
}
