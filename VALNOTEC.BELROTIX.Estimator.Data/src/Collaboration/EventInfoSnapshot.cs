/*
 * Records one event on an activity feed: who caused it, when, and an IEventData payload carrying
 * the event's type.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Data.Collaboration
{
    public class EventInfoSnapshot
    {
        //--- Full state.
        public Guid Id;
        public Guid ActivityFeed;
        public ActivityType ActivityType;
        /// <summary>
        /// User may be null while UserName still holds a name.
        /// </summary>
        public Guid? User;
        public string UserName;
        public IEventData Data;
        public ZoneTimestamp Timestamp;
    }
}
