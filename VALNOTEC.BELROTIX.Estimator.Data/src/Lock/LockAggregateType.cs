/*
 * Byte-backed kinds of lockable entity, numbered 0 to 6 by declaration order.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Lock
{
    public enum LockAggregateType : byte
    {
        Proposal,
        PBS,
        Task,
        Alias,
        ResourceEstimate,
        Trip,
        TravelEstimate
    }
}
