/*
 * Specializes AddFollowerService for ProposalActivityFeed and defines only a constructor, which
 * passes the user repository to the base class.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class AddProposalFollowerService :
		AddFollowerService<ProposalActivityFeed>, IAddProposalFollowerService
    {
		public AddProposalFollowerService(IUserRepository repository) :
			base(repository) { }
    }
}
