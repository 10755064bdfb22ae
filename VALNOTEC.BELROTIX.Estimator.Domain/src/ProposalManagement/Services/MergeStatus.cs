/*
 * Lists six merge states stored in a byte, starting at None = 0.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public enum MergeStatus : byte
    {
        None = 0,
        Added = 1,
        Modified = 2,
        Conflicted = 3,
        Resolved = 4,
        Deleted = 5
    }
}
