/*
 * Declares the synchronous reconciliation of a proposal's travel rate table with its sync DTO.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface ISyncTravelRateTableService
    {
        /// <summary>
        /// Returns the resulting table; the destination, resource, resource field and travel
        /// expense libraries are supplied by the caller.
        /// </summary>
        TravelRateTable Sync(
            EntityId proposal,
            TravelRateTable current,
            TravelRateTableSyncDTO source,
            DestinationLibrary destinationLibrary,
            ResourceLibrary resourceLibrary,
            ResourceFieldLibrary resourceFieldLibrary,
            TravelExpenseLibrary expenseLibrary);
    }
}
