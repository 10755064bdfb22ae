/*
 * Declares the asynchronous renaming of a travel to a shared StandardName value object.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IRenameTravelService
    {
        Task RenameAsync(Travel travel, SharedKernel.ValueObjects.StandardName name);
    }
}
