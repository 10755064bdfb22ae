/*
 * Declares the asynchronous renaming of a task custom field definition to a TaskCustomFieldName.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
   public interface IRenameTaskCustomFieldService
    {
        Task RenameAsync(TaskCustomFieldDefinition definition, TaskCustomFieldName name);
    }
}
