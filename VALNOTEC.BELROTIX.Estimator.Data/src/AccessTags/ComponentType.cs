/*
 * Byte-backed kinds of taggable component, stored in TaggableComponentSnapshot.ComponentType and
 * numbered 0 to 3.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.AccessTags
{
    public enum ComponentType : byte
    {
        Proposal = 0,
        PBS = 1,
        Task = 2,
        ProposalTemplate = 3
    }
}
