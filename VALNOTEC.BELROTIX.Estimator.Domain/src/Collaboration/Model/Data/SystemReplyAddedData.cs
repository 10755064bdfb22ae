/*
 * Payload for a SystemReplyAdded event, holding the Guid of the parent comment and of the reply;
 * it is internal through SystemData.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data
{
    public sealed class SystemReplyAddedData : SystemData
    {
        public override EventType Type => EventType.SystemReplyAdded;
    
        public Guid Comment { get; set; }

        public Guid Reply { get; set; }
    }
}
