/*
 * Holds one comment on a breakdown-structure activity feed: its text, a string Timestamp, its
 * author and its thread of replies. PBSActivityId ties it to the feed.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalBreakdownStructureCommentData
    {
        public Guid Id { get; set; }
        public Guid PBSActivityId { get; set; }
        /// <summary>
        /// CollaboratorId is nullable while CollaboratorName is stored as text, so a comment can
        /// keep its author's name without a user link.
        /// </summary>
        public Guid? CollaboratorId { get; set; }
        public string CollaboratorName { get; set; }
        public string Content { get; set; }
        public string Timestamp { get; set; }
        public ICollection<ProposalBreakdownStructureReplyData> Replies { get; set; }
        public ProposalBreakdownStructureActivityFeedData PBSActivity { get; set; }
        public UserData User { get; set; }
    }
}
