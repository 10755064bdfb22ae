/*
 * Declares the asynchronous assignment of a rate band to a resource alias.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateResourceAliasRateBandService
    {
        /// <summary>
        /// The rate band is passed by EntityId.
        /// </summary>
        Task UpdateAsync(ResourceAlias alias, EntityId rateBand);
    }
}
