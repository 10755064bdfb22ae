/*
 * Binds AddFollowerService to ProposalBreakdownStructureActivityFeed and exposes it through its
 * own interface. The user lookup, disabled check and duplicate guard all come from the base class,
 * which receives the repository.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class AddProposalBreakdownStructureFollowerService :
		AddFollowerService<ProposalBreakdownStructureActivityFeed>,
		IAddProposalBreakdownStructureFollowerService
    {
		public AddProposalBreakdownStructureFollowerService(
			IUserRepository repository) : base(repository) { }
    }
}
