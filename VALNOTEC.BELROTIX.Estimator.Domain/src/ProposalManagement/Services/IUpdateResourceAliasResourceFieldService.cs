/*
 * Declares the asynchronous setting of a resource field value on a resource alias.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateResourceAliasResourceFieldService
    {
        /// <summary>
        /// Both the field definition and the chosen value are identified by EntityId.
        /// </summary>
        Task UpdateAsync(ResourceAlias alias, EntityId definition, EntityId value);
    }
}
