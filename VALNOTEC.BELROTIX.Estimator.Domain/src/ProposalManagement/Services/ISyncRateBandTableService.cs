/*
 * Declares the synchronous reconciliation of a proposal's rate band table with its sync DTO.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ISyncRateBandTableService
    {
        /// <summary>
        /// Returns the resulting table; the caller supplies the rate band library.
        /// </summary>
        RateBandTable Sync(
            EntityId proposal,
            RateBandTable current,
            RateBandTableSyncDTO source,
            RateBandLibrary rateBandLibrary);
    }
}
