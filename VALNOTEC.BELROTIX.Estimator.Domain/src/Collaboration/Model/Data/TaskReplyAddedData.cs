/*
 * Payload for a TaskReplyAdded event, holding the comment and reply Guids; it overrides IsInternal
 * to true, unlike the TaskData default.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class TaskReplyAddedData : TaskData
    {
        public override EventType Type => EventType.TaskReplyAdded;
    
        public Guid Comment { get; set; }

        public Guid Reply { get; set; }

        public override bool IsInternal => true;
    }
}
