/*
 * Declares the asynchronous assignment of an indirect pool to a resource alias.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateResourceAliasIndirectPoolService
    {
        /// <summary>
        /// The pool is passed by EntityId.
        /// </summary>
        Task UpdateAsync(ResourceAlias alias, EntityId indirectPool);
    }
}
