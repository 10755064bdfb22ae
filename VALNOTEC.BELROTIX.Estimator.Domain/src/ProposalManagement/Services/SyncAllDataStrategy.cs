/*
 * Runs a full sync of a proposal's data from a source snapshot into its current state. Every
 * library (resources, indirect pools, rate bands, destinations, travel expenses, accounting
 * calendars, curves and resource fields) is synced first, with no conditions. This order matters
 * because the direct and travel rate table services that follow resolve their elements against
 * those libraries. Both services are fetched from the injected provider on each call, and the
 * tables they return replace the ones held in current.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    public sealed class SyncAllDataStrategy : ISyncDataStrategy
    {
        private readonly IServiceProvider provider;

        public SyncAllDataStrategy(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public void Sync(EntityId proposal, SyncSourceData source, SyncCurrentData current)
        {
            // The null-conditional chain passes null to a library when the source has no direct
            // rate table or no matching sub-table.
            current.ResourceLibrary.Sync(source.DirectRateTable?.Elements);
            current.IndirectPoolLibrary.Sync(source.DirectRateTable?.IndirectRateTable?.Elements);
            current.RateBandLibrary.Sync(source.DirectRateTable?.RateBandTable?.Elements);
            current.DestinationLibrary.Sync(source.TravelRateTable?.Elements);
            current.TravelExpenseLibrary.Sync(source.ExpenseDefinitions);
            current.AccountingCalendarLibrary.Sync(source.AccountingCalendars);
            current.CurveLibrary.Sync(source.Curves);
            current.ResourceFieldLibrary.Sync(source.ResourceFields);

            var syncDRTService = provider.GetService<ISyncDirectRateTableService>();
            current.DirectRateTable = syncDRTService.Sync(
                proposal,
                current.DirectRateTable,
                source.DirectRateTable,
                current.ResourceLibrary,
                current.IndirectPoolLibrary,
                current.RateBandLibrary,
                current.ResourceFieldLibrary,
                current.AccountingCalendarLibrary);

            var syncTRTService = provider.GetService<ISyncTravelRateTableService>();
            current.TravelRateTable = syncTRTService.Sync(
                proposal,
                current.TravelRateTable,
                source.TravelRateTable,
                current.DestinationLibrary,
                current.ResourceLibrary,
                current.ResourceFieldLibrary,
                current.TravelExpenseLibrary);
        }
    }
}
