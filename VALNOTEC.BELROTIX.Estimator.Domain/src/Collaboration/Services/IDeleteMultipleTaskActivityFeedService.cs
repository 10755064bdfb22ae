using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public interface IDeleteMultipleTaskActivityFeedService : IDeleteMultipleElementsService
    {
    }
}
