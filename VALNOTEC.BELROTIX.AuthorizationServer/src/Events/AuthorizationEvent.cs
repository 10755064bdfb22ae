/*
 * Base for authorization events: each instance starts at version 0, which only this class can
 * change, and is stamped with the current UTC time.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Grants.Events;
using VALNOTEC.BELROTIX.AuthorizationServer.RealTimeData;
using System;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Events
{
    public class AuthorizationEvent
    {
        public AuthorizationEvent()
        {
            this.Version = 0;
            this.Timestamp = DateTime.UtcNow;
        }

        public DateTimeOffset Timestamp { get; set; }

        public int Version { get; private set; }
    }
}
