/*
 * Declares a synchronous sync of a travel expense library against travel expense definition sync
 * DTOs.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ISyncTravelExpenseDefinitionService
    {
        /// <summary>
        /// Returns a TravelExpenseLibrary rather than a Task.
        /// </summary>
        TravelExpenseLibrary Sync(TravelExpenseLibrary library, IEnumerable<TravelExpenseDefinitionSyncDTO> source);
    }
}
