/*
 * Builds ProposalComment instances for CreateCommentService. Each one is linked to the proposal
 * feed's id and uses the loaded user's id and name as its author, with the text taken from
 * Content.Value and the given zone.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class CreateProposalCommentService :
		CreateCommentService<ProposalActivityFeed, ProposalComment>,
		ICreateProposalCommentService
	{
		public CreateProposalCommentService(IUserRepository repository) :
			base(repository) { }

		protected override ProposalComment CreateComment(
			ProposalActivityFeed activity, CommentReplyInfo info, User user)
		{
			return ProposalComment.Factory.Create(info.Id, activity.Id,
				new Collaborator(user.Id, user.Name), info.Content.Value, info.Zone);
		}
	}
}
