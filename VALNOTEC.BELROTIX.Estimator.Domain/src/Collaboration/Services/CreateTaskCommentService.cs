/*
 * Specializes the generic comment-creation service for task feeds. CreateComment builds a
 * TaskComment from the info's id, content text and zone. The comment is attached to the given
 * feed's id, with a collaborator made from the user's Id and Name.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public sealed class CreateTaskCommentService : CreateCommentService<TaskActivityFeed, TaskComment>, ICreateTaskCommentService
    {
        public CreateTaskCommentService(IUserRepository repository)
            : base(repository)
        {
        }


        protected override TaskComment CreateComment(TaskActivityFeed activity, CommentReplyInfo info, User user)
        {
            var comment = TaskComment.Factory.Create(info.Id, activity.Id,
                new Collaborator(user.Id, user.Name), info.Content.Value,
                info.Zone);
            return comment;
        }
    }
}
