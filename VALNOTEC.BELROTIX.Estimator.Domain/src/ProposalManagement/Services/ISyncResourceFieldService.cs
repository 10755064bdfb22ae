/*
 * Declares syncing a resource field library against resource field sync DTOs.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ISyncResourceFieldService
    {        
        /// <summary>
        /// Returns a Task, unlike the other library syncs here, which return the library
        /// synchronously.
        /// </summary>
        Task Sync(ResourceFieldLibrary library, IEnumerable<ResourceFieldSyncDTO> source);
    }
}
