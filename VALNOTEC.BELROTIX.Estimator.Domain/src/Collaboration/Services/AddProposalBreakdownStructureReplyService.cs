/*
 * Supplies the reply-building step of AddReplyService for proposal breakdown structure feeds. The
 * base class first validates input, resolves the user and handles the follower, and afterwards
 * adds the reply to the comment. CreateReply here only builds the reply from the input and the
 * user's id and name.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class AddProposalBreakdownStructureReplyService :
		AddReplyService<ProposalBreakdownStructureActivityFeed,
			ProposalBreakdownStructureComment, ProposalBreakdownStructureReply>,
		IAddProposalBreakdownStructureReplyService
	{
		public AddProposalBreakdownStructureReplyService(
			IUserRepository repository) : base(repository) { }

		protected override ProposalBreakdownStructureReply CreateReply(
			CommentReplyInfo info, User user)
		{
			return ProposalBreakdownStructureReply.Factory.Create(info.Id,
				info.Content.Value,
				new Collaborator(user.Id, user.Name),
				info.Zone);
		}
    }
}
