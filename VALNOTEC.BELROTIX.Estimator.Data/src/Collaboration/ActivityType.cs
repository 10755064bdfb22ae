/*
 * Kinds of activity feed, matching the four feed snapshot subclasses; int-backed and numbered 0 to
 * 3 by declaration order.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Collaboration
{
    public enum ActivityType
    {
        System,
        Proposal,
        PBS,
        Task
    }
}
