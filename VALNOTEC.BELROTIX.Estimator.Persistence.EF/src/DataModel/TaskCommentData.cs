/*
 * Holds one comment on a task activity feed: its text, a string Timestamp, its author and its
 * replies. TaskActivityId ties it to the feed.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class TaskCommentData
    {
        public Guid Id { get; set; }
        public Guid TaskActivityId { get; set; }
        /// <summary>
        /// The author id may be null, while the name is still kept as text.
        /// </summary>
        public Guid? CollaboratorId { get; set; }
        public string CollaboratorName { get; set; }
        public string Content { get; set; }
        public string Timestamp { get; set; }
        public ICollection<TaskReplyData> Replies { get; set; }
        public TaskActivityFeedData TaskActivity { get; set; }
        public UserData User { get; set; }
    }
}
