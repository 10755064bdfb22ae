/*
 * Takes an array of CreateInnerBatchWindowsUserData and yields one BatchDomainResult for the whole
 * batch.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{
    public interface ICreateBatchExternalUserService
    {
        Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchWindowsUserData[] users);
    }
}
