/*
 * Source data for a full proposal import; same shape as ISourceDataProvider except ResourceFields
 * uses ResourceFieldAssignmentCollection.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public interface IFullProposalSourceDataProvider
    {
        ResourceInfo Resource { get; }
        IndirectPoolInfo IndirectPool { get; }
        RateBandInfo RateBand { get; }
        AccountingCalendarInfo AccountingCalendar { get; }
        ResourceFieldAssignmentCollection ResourceFields { get; }
    }
}
