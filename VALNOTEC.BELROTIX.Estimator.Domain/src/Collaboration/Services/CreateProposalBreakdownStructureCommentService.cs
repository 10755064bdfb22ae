/*
 * Supplies the CreateComment step for proposal breakdown structure feeds. CreateCommentService
 * runs the user and follower checks first. This factory call then ties the new comment to the
 * feed's id and records the author's id and name as its collaborator.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
	public sealed class CreateProposalBreakdownStructureCommentService :
		CreateCommentService<ProposalBreakdownStructureActivityFeed, ProposalBreakdownStructureComment>,
		ICreateProposalBreakdownStructureCommentService
    {
		public CreateProposalBreakdownStructureCommentService(
			IUserRepository repository) : base(repository) { }

		protected override ProposalBreakdownStructureComment CreateComment(
			ProposalBreakdownStructureActivityFeed activity,
			CommentReplyInfo info, User user)
		{
			return ProposalBreakdownStructureComment.Factory.Create(info.Id, activity.Id,
				new Collaborator(user.Id, user.Name), info.Content.Value, info.Zone);
		}
    }
}
