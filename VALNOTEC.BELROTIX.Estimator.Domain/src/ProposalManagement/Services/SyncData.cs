/*
 * Two plain containers used while synchronizing a proposal. SyncSourceData carries the incoming
 * sync DTOs, and SyncCurrentData carries the proposal's present domain tables and libraries.
 * Strategies read the source side and update the current objects in place; they may also replace a
 * table reference, as SyncTRTStrategy does with TravelRateTable.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class SyncSourceData
    {
        #region Properties

        public DirectRateTableSyncDTO DirectRateTable { get; set; }

        public TravelRateTableSyncDTO TravelRateTable { get; set; }

        public TravelExpenseDefinitionSyncDTO[] ExpenseDefinitions { get; set; }

        public AccountingCalendarSyncDTO[] AccountingCalendars { get; set; }

        public CurveSyncDTO[] Curves { get; set; }

        /// <summary>
        /// SyncTRTStrategy reads Length on this array, so it has to be set, at least to an empty
        /// array, before that strategy runs.
        /// </summary>
        public ResourceFieldSyncDTO[] ResourceFields { get; set; }

        #endregion
    }

    public sealed class SyncCurrentData
    {
        #region Properties

        public DirectRateTable DirectRateTable { get; set; }

        public TravelRateTable TravelRateTable { get; set; }

        public ResourceLibrary ResourceLibrary { get; set; }

        public IndirectPoolLibrary IndirectPoolLibrary { get; set; }

        public RateBandLibrary RateBandLibrary { get; set; }

        public DestinationLibrary DestinationLibrary { get; set; }

        public TravelExpenseLibrary TravelExpenseLibrary { get; set; }

        public AccountingCalendarLibrary AccountingCalendarLibrary { get; set; }

        public CurveLibrary CurveLibrary { get; set; }

        public ResourceFieldLibrary ResourceFieldLibrary { get; set; }

        #endregion
    }
}
