/*
 * Payload for a TaskCommentCreated event that names the comment by Guid; it overrides TaskData's
 * IsInternal default of false to return true.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class TaskCommentCreatedData : TaskData
    {
        public override EventType Type => EventType.TaskCommentCreated;
                
        public Guid Comment { get; set; }

        public override bool IsInternal => true;
    }
}
