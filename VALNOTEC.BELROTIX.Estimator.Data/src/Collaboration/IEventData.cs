using System;

namespace VALNOTEC.BELROTIX.Estimator.Data.Collaboration
{
    /// <summary>
    /// An event data refers to any custom data that can be received by a feed for a given
    /// event type, such as the A/G, Trip or Resource Line Item with which the event is
    /// associated.
    /// </summary>
    public interface IEventData
    {
        //--- Properties.
        EventType Type { get; }

        /// <summary>
        /// Version lets data of the same event type be told apart when its shape changes.
        /// </summary>
        bool IsInternal { get; }
        int Version { get; }
    }
}
