/*
 * Carries sync DTOs for the direct and travel rate tables, resource fields, travel expenses,
 * curves and accounting calendars, together with a data server string. All of these are plain
 * settable properties.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Model
{
    public sealed class IntegrationInfo
    {
        public DirectRateTableSyncDTO DirectRateTable { get; set; }
        
        public TravelRateTableSyncDTO TravelRateTable { get; set; }
        
        public string DataServer { get; set; }
        
        public ResourceFieldSyncDTO[] ResourceFields { get; set; }
        
        public TravelExpenseDefinitionSyncDTO[] TravelExpenses { get; set; }
        
        public CurveSyncDTO[] Curves { get; set; }
        
        public AccountingCalendarSyncDTO[] AccountingCalendars { get; set; }
    }
}
