/*
 * Syncs only the direct rate table side of a proposal. The resource, indirect pool, rate band and
 * accounting calendar libraries are always synced, while the other libraries are synced only when
 * empty or when the source has data. The direct rate table is then rebuilt through the service
 * taken from the provider. Destinations and the travel rate table are left untouched.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    public sealed class SyncDRTStrategy : ISyncDataStrategy
    {
        private readonly IServiceProvider provider;

        public SyncDRTStrategy(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public void Sync(EntityId proposal, SyncSourceData source, SyncCurrentData current)
        {
            current.ResourceLibrary.Sync(source.DirectRateTable?.Elements);
            current.IndirectPoolLibrary.Sync(source.DirectRateTable?.IndirectRateTable?.Elements);
            current.RateBandLibrary.Sync(source.DirectRateTable?.RateBandTable?.Elements);
            current.AccountingCalendarLibrary.Sync(source.AccountingCalendars);

            // Curves are taken from the source only when the current library has neither curves
            // nor conflicted curves, so existing curves are never overwritten here.
            if (current.CurveLibrary.HasCurves == false &&
               current.CurveLibrary.HasConflictedCurves == false)
            {
                current.CurveLibrary.Sync(source.Curves);
            }

            if (current.TravelExpenseLibrary.Count == 0)
            {
                current.TravelExpenseLibrary.Sync(source.ExpenseDefinitions);
            }

            // An empty source list leaves existing resource fields alone, and a null list would
            // throw on Length.
            if (source.ResourceFields.Length > 0)
            {
                current.ResourceFieldLibrary.Sync(source.ResourceFields);
            }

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
        }
    }
}
