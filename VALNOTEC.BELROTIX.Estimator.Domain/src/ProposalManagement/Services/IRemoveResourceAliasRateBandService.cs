/*
 * Declares the asynchronous removal of the rate band assignment from a resource alias.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IRemoveResourceAliasRateBandService
    {
        Task RemoveAsync(ResourceAlias alias);
    }
}
