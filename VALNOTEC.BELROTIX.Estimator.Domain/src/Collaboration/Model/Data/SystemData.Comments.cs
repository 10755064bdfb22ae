/*
 * Payloads for system-level comment creation and deletion. Each adds only the comment Guid to
 * SystemData and, unlike the proposal comment payloads, leaves IsInternal unchanged.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class SystemCommentCreatedData : SystemData
    {
        public Guid Comment { get; set; }
        
        public override EventType Type => EventType.SystemCommentCreated;
    }

    public sealed class SystemCommentDeletedData : SystemData
    {
        public Guid Comment { get; set; }
        public override EventType Type => EventType.SystemCommentDeleted;
    }
}
