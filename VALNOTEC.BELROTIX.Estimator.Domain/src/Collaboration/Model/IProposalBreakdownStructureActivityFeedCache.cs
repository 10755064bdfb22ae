using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model
{
    public interface IProposalBreakdownStructureActivityFeedCache : IActivityFeedCache<EntityId, PBSActivityFeedInfo>
    {
    }
}
