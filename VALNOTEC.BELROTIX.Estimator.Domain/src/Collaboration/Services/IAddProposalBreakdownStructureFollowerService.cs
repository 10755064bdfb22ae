using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public interface IAddProposalBreakdownStructureFollowerService : IAddFollowerService<ProposalBreakdownStructureActivityFeed>
    {
    }
}
