/*
 * The two kinds of report data source a configuration can select.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Configuration
{
    public enum SourceType
    {
        InMemory,
        WebApi,
    }
}
