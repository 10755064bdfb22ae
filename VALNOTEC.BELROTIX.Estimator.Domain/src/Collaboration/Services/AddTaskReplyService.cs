/*
 * Specializes the generic add-reply service for task feeds, comments and replies. CreateReply
 * builds a TaskReply from the info's id, content text and zone, with the user's Id and Name as
 * collaborator.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public sealed class AddTaskReplyService : AddReplyService<TaskActivityFeed, TaskComment, TaskReply>, IAddTaskReplyService
    {
        public AddTaskReplyService(IUserRepository repository)
            : base(repository)
        {
        }


        protected override TaskReply CreateReply(CommentReplyInfo info, User user)
        {
            var reply = TaskReply.Factory.Create(info.Id, info.Content.Value,
                new Collaborator(user.Id, user.Name),
                info.Zone);
            return reply;
        }
    }
}
