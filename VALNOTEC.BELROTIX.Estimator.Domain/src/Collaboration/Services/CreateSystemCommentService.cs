/*
 * Specializes the generic comment-creation service for system feeds. CreateComment builds a
 * SystemComment from the info's id, content text and zone. The comment is attached to the given
 * feed's id and authored by a collaborator made from the user's Id and Name.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public sealed class CreateSystemCommentService : CreateCommentService<SystemActivityFeed, SystemComment>, ICreateSystemCommentService
    {
        public CreateSystemCommentService(IUserRepository repository)
            : base(repository)
        {
        }


        protected override SystemComment CreateComment(SystemActivityFeed activity, CommentReplyInfo info, User user)
        {
            var comment = SystemComment.Factory.Create(info.Id, activity.Id,
                new Collaborator(user.Id, user.Name), info.Content.Value,
                info.Zone);
            return comment;
        }
    }
}
