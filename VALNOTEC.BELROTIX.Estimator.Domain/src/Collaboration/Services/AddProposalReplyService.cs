/*
 * Provides the CreateReply step for proposal comment replies. AddReplyService calls it after the
 * user is resolved and the follower is handled, then adds the returned ProposalReply to the
 * comment.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class AddProposalReplyService :
		AddReplyService<ProposalActivityFeed, ProposalComment, ProposalReply>,
		IAddProposalReplyService
	{
		public AddProposalReplyService(IUserRepository repository) :
			base(repository) { }

		protected override ProposalReply CreateReply(CommentReplyInfo info, User user)
		{
			return ProposalReply.Factory.Create(info.Id, info.Content.Value,
				new Collaborator(user.Id, user.Name), info.Zone);
		}
	}
}
