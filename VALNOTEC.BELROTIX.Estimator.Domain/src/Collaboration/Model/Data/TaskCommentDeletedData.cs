/*
 * Payload for a TaskCommentDeleted event that names the comment by Guid; like comment creation, it
 * overrides IsInternal to return true.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class TaskCommentDeletedData : TaskData
    {
        public override EventType Type => EventType.TaskCommentDeleted;        

        public Guid Comment { get; set; }

        public override bool IsInternal => true;
    }
}
