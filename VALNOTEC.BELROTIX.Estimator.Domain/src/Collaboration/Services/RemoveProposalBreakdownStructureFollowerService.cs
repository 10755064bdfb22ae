/*
 * Binds RemoveFollowerService to ProposalBreakdownStructureActivityFeed behind its own interface.
 * The lookup and removal logic come unchanged from the base class.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class RemoveProposalBreakdownStructureFollowerService :
		RemoveFollowerService<ProposalBreakdownStructureActivityFeed>,
		IRemoveProposalBreakdownStructureFollowerService
    {
		public RemoveProposalBreakdownStructureFollowerService(
			IUserRepository repository) : base(repository) { }
    }
}
