/*
 * Declares the asynchronous renaming of a resource alias.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IRenameResourceAliasService
    {
        /// <summary>
        /// The new name is the shared StandardName value object, not a type specific to aliases.
        /// </summary>
        Task RenameAsync(ResourceAlias alias, StandardName name);
    }
}
