/*
 * Specializes RemoveFollowerService for ProposalActivityFeed, adding only a constructor that
 * forwards the user repository.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class RemoveProposalFollowerService :
		RemoveFollowerService<ProposalActivityFeed>, IRemoveProposalFollowerService
    {
		public RemoveProposalFollowerService(IUserRepository repository) :
			base(repository) { }
    }
}
