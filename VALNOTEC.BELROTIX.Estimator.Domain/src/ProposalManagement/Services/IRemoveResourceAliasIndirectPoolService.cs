/*
 * Declares the asynchronous removal of the indirect pool assignment from a resource alias.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IRemoveResourceAliasIndirectPoolService
    {
       Task RemoveAsync(ResourceAlias alias);
    }
}
