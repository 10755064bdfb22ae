/*
 * Source data for import: resource, indirect pool, rate band, accounting calendar and a
 * CustomResourceFieldAssignmentCollection of resource fields.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public interface ISourceDataProvider
    {
        ResourceInfo Resource { get; }
        IndirectPoolInfo IndirectPool { get; }
        RateBandInfo RateBand { get; }
        AccountingCalendarInfo AccountingCalendar { get; }
        CustomResourceFieldAssignmentCollection ResourceFields { get; }
    }
}
