/*
 * Holds one reply under a breakdown-structure comment, tied to it by CommentId. It has the same
 * author, content and string timestamp fields as the comment.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalBreakdownStructureReplyData
    {
        public Guid Id { get; set; }
        public Guid CommentId { get; set; }
        public Guid? CollaboratorId { get; set; }
        public string CollaboratorName { get; set; }
        public string Content { get; set; }
        public string Timestamp { get; set; }
        public ProposalBreakdownStructureCommentData Comment { get; set; }
        public UserData User { get; set; }
    }
}
