/*
 * Gathers the followers, comments and event records of one task's activity feed, linked to that
 * task by TaskId.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel
{
    public class TaskActivityFeedData
    {
        public Guid Id { get; set; }
        public Guid TaskId { get; set; }
        public ICollection<TaskFollowerData> Followers { get; set; }
        public ICollection<TaskCommentData> Comments { get; set; }
        public ICollection<TaskEventInfoData> Events { get; set; }
        public TaskData Task { get; set; }
    }
}
