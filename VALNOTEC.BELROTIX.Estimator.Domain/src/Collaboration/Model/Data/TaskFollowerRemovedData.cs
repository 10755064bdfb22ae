/*
 * Payload for a TaskFollowerRemoved event, holding the follower's Guid and name; it is not
 * internal, unlike the system follower payload.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class TaskFollowerRemovedData : TaskData
    {
        public override EventType Type => EventType.TaskFollowerRemoved;

        public Guid Follower { get; set; }

        public string Name { get; set; }
    }
}
