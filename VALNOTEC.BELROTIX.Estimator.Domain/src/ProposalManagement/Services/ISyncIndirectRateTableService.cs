/*
 * Declares the synchronous reconciliation of a proposal's indirect rate table with its sync DTO.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ISyncIndirectRateTableService
    {
        /// <summary>
        /// Returns the resulting table; the indirect pool library is the only library the caller
        /// supplies.
        /// </summary>
        IndirectRateTable Sync(
            EntityId proposal,
            IndirectRateTable current,
            IndirectRateTableSyncDTO source,
            IndirectPoolLibrary indirectPoolLibrary);
    }
}
