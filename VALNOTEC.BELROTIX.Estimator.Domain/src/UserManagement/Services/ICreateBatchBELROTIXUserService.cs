using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services
{
    public interface ICreateBatchBELROTIXUserService
    {
        /// <summary>
        /// Creates many users with the BELROTIX user data in one call and reports per-item
        /// outcomes.
        /// </summary>
        Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchBELROTIXUserData[] users);
    }
}
