/*
 * Holds one comment on a proposal activity feed: its text, a string Timestamp, its author and its
 * replies. ProposalActivityId ties it to the feed.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class ProposalCommentData
    {
        public Guid Id { get; set; }
        public Guid ProposalActivityId { get; set; }
        /// <summary>
        /// The author id may be null, but CollaboratorName still keeps the name as text.
        /// </summary>
        public Guid? CollaboratorId { get; set; }
        public string CollaboratorName { get; set; }
        public string Content { get; set; }
        public string Timestamp { get; set; }
        public ICollection<ProposalReplyData> Replies { get; set; }
        public ProposalActivityFeedData ProposalActivity { get; set; }
        public UserData User { get; set; }
    }
}
