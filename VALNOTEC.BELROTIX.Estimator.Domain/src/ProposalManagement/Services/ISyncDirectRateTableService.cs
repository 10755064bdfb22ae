/*
 * Declares the synchronous reconciliation of a proposal's direct rate table with a sync DTO.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ISyncDirectRateTableService
    {
        /// <summary>
        /// Returns the resulting DirectRateTable; the resource, indirect pool, rate band, resource
        /// field and accounting calendar libraries are supplied by the caller alongside the current
        /// table and the DTO.
        /// </summary>
        DirectRateTable Sync(
            EntityId proposal,
            DirectRateTable current,
            DirectRateTableSyncDTO source,
            ResourceLibrary resourceLibrary,
            IndirectPoolLibrary indirectPoolLibrary,
            RateBandLibrary rateBandLibrary,
            ResourceFieldLibrary resourceFieldLibrary,
            AccountingCalendarLibrary accountingCalendarLibrary);
    }
}
