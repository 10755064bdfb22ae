/*
 * The three states a summary element can have: normal, empty or invalid.
 */
namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    public enum SummaryElementType
    {
        Normal,
        Empty,
        Invalid
    }
}
