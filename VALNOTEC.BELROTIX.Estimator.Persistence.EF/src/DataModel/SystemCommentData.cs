/*
 * Holds one comment on a system activity feed: its text, a string Timestamp, its author and its
 * replies. SystemActivityId ties it to the feed.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class SystemCommentData
    {
        public Guid Id { get; set; }
        public Guid SystemActivityId { get; set; }
        /// <summary>
        /// The author id may be null, while the name is still kept as text.
        /// </summary>
        public Guid? CollaboratorId { get; set; }
        public string CollaboratorName { get; set; }
        public string Content { get; set; }
        public string Timestamp { get; set; }
        public ICollection<SystemReplyData> Replies { get; set; }
        public SystemActivityFeedData SystemActivity { get; set; }
        public UserData User { get; set; }
    }
}
