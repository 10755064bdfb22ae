/*
 * Breakdown structure feed snapshot, sealed and carrying only the base feed fields.
 */
namespace VALNOTEC.BELROTIX.Estimator.Data.Collaboration
{
    public sealed class ProposalBreakdownStructureActivitySnapshot : ActivityFeedSnapshot
    {
    }
}
