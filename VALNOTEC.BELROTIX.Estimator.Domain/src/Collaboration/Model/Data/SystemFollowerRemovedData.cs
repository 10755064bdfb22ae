/*
 * Payload for a SystemFollowerRemoved event, holding the removed follower's Guid and name; it
 * inherits the internal flag from SystemData.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class SystemFollowerRemovedData : SystemData
    {
        public override EventType Type => EventType.SystemFollowerRemoved;

        public Guid Follower { get; set; }

        public string Name { get; set; }
    }
}
