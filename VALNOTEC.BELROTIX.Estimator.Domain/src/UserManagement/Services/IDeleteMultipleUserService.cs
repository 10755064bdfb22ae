/*
 * Takes an array of user EntityId values and yields a single BatchDomainResult for the whole
 * deletion.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{
    public interface IDeleteMultipleUserService
    {
        Task<BatchDomainResult> DeleteAsync(EntityId[] users);
    }
}
