/*
 * Task custom field kinds: Text 0, the default, and Date 1.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Proposal
{
    public enum TaskCustomFieldDataType : byte
    {
        Text = 0,
        Date = 1
    }
}
