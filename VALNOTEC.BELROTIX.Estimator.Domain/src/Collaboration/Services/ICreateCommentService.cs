/*
 * Async operation that creates a comment on an activity feed from a CommentReplyInfo. TComment has
 * no constraint and appears only in the response type.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Services
{
    public interface ICreateCommentService<TActivityFeed, TComment> where TActivityFeed : ActivityFeed
    {
        Task<CreateCommentResponse<TComment>> CreateCommentAsync(TActivityFeed activity, CommentReplyInfo info);
    }
}
