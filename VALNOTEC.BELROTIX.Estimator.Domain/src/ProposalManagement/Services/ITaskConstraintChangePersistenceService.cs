/*
 * Declares the asynchronous persistence of constraint changes on tasks.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ITaskConstraintChangePersistenceService
    {
        /// <summary>
        /// params accepts any number of Model.Task arguments, including none.
        /// </summary>
        Task PersistAsync(params Model.Task[] tasks);
    }
}
