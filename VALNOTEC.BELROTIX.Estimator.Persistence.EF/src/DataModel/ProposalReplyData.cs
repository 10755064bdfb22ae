/*
 * Holds one reply under a proposal comment, tied to it by CommentId. It has the comment's author,
 * content and string timestamp fields.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalReplyData
    {
        public Guid Id { get; set; }
        public Guid CommentId { get; set; }
        public Guid? CollaboratorId { get; set; }
        public string CollaboratorName { get; set; }
        public string Content { get; set; }
        public string Timestamp { get; set; }
        public ProposalCommentData Comment { get; set; }
        public UserData User { get; set; }
    }
}
