/*
 * Declares the asynchronous setting of whether a task custom field definition is required.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTaskCustomFieldRequiredService
    {
        /// <summary>
        /// required is a plain bool flag.
        /// </summary>
        Task UpdateAsync(TaskCustomFieldDefinition definition, bool required);
    }
}
