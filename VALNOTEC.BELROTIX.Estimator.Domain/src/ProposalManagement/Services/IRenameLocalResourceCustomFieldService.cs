/*
 * Declares the asynchronous renaming of a local resource custom field to a
 * LocalResourceCustomFieldName.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IRenameLocalResourceCustomFieldService
    {
        /// <summary>
        /// isProposal is optional and defaults to true when it is left out.
        /// </summary>
        Task RenameAsync(LocalResourceCustomField definition, LocalResourceCustomFieldName name, bool isProposal = true);
    }
}
