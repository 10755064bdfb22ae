/*
 * Declares one async check of an IdentityData that yields a ValidateIdentityDataResult.
 */
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IValidateIdentityDataService
    {
        Task<ValidateIdentityDataResult> ValidateAsync(IdentityData identityData);
    }
}
