/*
 * Synchronizes a proposal's travel data from the source into the current data. It first brings the
 * destination, travel expense and resource field libraries up to date. It then has the travel rate
 * table service build or update the travel rate table against those libraries, and stores the
 * result back in current.TravelRateTable.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class SyncTRTStrategy : ISyncDataStrategy
    {
        #region Members

        private readonly IServiceProvider provider;

        #endregion

        #region Constructors

        public SyncTRTStrategy(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        #endregion

        #region Public Methods

        public void Sync(EntityId proposal,
                         SyncSourceData source,
                         SyncCurrentData current)
        {
            // When the source travel rate table is null, the destination library is given null
            // elements.
            current.DestinationLibrary.Sync(source.TravelRateTable?.Elements);
            current.TravelExpenseLibrary.Sync(source.ExpenseDefinitions);

            // Resource fields are synced only when the array has entries; an empty array leaves
            // the library untouched.
            if (source.ResourceFields.Length > 0)
            {
                current.ResourceFieldLibrary.Sync(source.ResourceFields);
            }

            // The libraries are updated before this call so that the service's lookups by name for
            // destinations, expenses and resource fields see the entries from this same source.
            var service = provider.GetService<ISyncTravelRateTableService>();
            current.TravelRateTable = service.Sync(proposal,
                                                   current.TravelRateTable,
                                                   source.TravelRateTable,
                                                   current.DestinationLibrary,
                                                   current.ResourceLibrary,
                                                   current.ResourceFieldLibrary,
                                                   current.TravelExpenseLibrary);
        }

        #endregion
    }
}
