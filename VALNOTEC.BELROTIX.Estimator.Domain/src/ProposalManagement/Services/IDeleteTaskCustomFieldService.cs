/*
 * Declares the asynchronous deletion of a task custom field definition.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IDeleteTaskCustomFieldService
    {
        /// <summary>
        /// onDelete is a callback that takes the definition passed in.
        /// </summary>
        Task DeleteAsync(TaskCustomFieldDefinition definition, Action<TaskCustomFieldDefinition> onDelete);
    }
}
