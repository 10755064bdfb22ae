/*
 * Declares the asynchronous change of a task custom field definition's data type.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTaskCustomFieldDataTypeService
    {
        /// <summary>
        /// The new type is a TaskCustomFieldDataType value.
        /// </summary>
        Task UpdateAsync(TaskCustomFieldDefinition definition, TaskCustomFieldDataType dataType);
    }
}
