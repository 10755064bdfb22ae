/*
 * Declares the asynchronous removal of a single value, identified by EntityId, from a task custom
 * field definition.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IDeleteTaskCustomFieldValueService
    {
        /// <summary>
        /// The value is passed by id, not as an object, and is read against the given definition.
        /// </summary>
        Task DeleteValueAsync(TaskCustomFieldDefinition definition, EntityId valueId);
    }
}
