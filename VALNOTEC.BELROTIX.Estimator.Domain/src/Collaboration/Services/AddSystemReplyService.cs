/*
 * Specializes the generic add-reply service for system feeds, comments and replies. CreateReply
 * builds a SystemReply from the info's id, content text and zone, authored by a collaborator made
 * from the user's Id and Name.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public sealed class AddSystemReplyService : AddReplyService<SystemActivityFeed, SystemComment, SystemReply>, IAddSystemReplyService
    {
        public AddSystemReplyService(IUserRepository repository)
            : base(repository)
        {
        }


        protected override SystemReply CreateReply(CommentReplyInfo info, User user)
        {
            var reply = SystemReply.Factory.Create(info.Id, info.Content.Value,
                new Collaborator(user.Id, user.Name),
                info.Zone);
            return reply;
        }
    }
}
