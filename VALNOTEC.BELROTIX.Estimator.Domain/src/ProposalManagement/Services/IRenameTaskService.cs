/*
 * Declares the asynchronous renaming of a task to a StandardName.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IRenameTaskService
    {
        /// <summary>
        /// Model.Task is written in full because Task is aliased to the threading type.
        /// </summary>
        Task RenameAsync(Model.Task task, SharedKernel.ValueObjects.StandardName newName);
    }
}
