/*
 * Declares the asynchronous persistence of constraint changes on resource estimates.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IEstimateConstraintChangePersistenceService
    {
        /// <summary>
        /// With params, callers can pass one estimate, several, or none, without building an array.
        /// </summary>
        Task PersistAsync(params ResourceEstimate[] estimates);
    }
}
