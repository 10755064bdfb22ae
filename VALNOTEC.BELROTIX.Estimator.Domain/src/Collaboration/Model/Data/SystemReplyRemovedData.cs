/*
 * Payload for a SystemReplyRemoved event, holding the Guid of the parent comment and of the reply;
 * it is internal through SystemData.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class SystemReplyRemovedData : SystemData
    {
        public override EventType Type => EventType.SystemReplyRemoved;

        public Guid Comment { get; set; }

        public Guid Reply { get; set; }
    }
}
