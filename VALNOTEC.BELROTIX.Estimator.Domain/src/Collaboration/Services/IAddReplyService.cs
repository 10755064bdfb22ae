/*
 * Async operation that adds a reply to a comment on an activity feed. The generic constraints tie
 * TComment to Comment<TReply>, so the reply type must match the comment's.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public interface IAddReplyService<TActivityFeed, TComment, TReply>
        where TActivityFeed : ActivityFeed
        where TComment : Comment<TReply>
        where TReply : Reply
    {
        Task<AddReplyResponse<TReply>> AddReplyAsync(TActivityFeed activity, TComment comment, CommentReplyInfo info);
    }
}
