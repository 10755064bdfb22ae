/*
 * Declares one async check of a ResourceAlias whose answer is a ResourceAliasVerificationResult,
 * not a bool.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IVerifyResourceAliasIdentityService
    {
        Task<ResourceAliasVerificationResult> IsDuplicatedAsync(ResourceAlias alias);
    }
}
