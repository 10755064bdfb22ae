/*
 * Kinds of copied item, numbered from 1 so the default value 0 names none.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy
{
    public enum CopyResultType
    {
        Proposal = 1,

        ProposalActivityFeed = 2,

        PBS = 3,

        PBSActivityFeed = 4,

        Task = 5,

        TaskActivityFeed = 6
    }
}
