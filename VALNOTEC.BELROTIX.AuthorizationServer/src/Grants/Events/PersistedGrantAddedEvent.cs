/*
 * Carries a persisted grant that was just added; it inherits version 0 and the creation timestamp
 * from AuthorizationEvent.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Events;
using IdentityServer4.Models;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Grants.Events
{
    public class PersistedGrantAddedEvent : AuthorizationEvent
    {
        public PersistedGrantAddedEvent(PersistedGrant grant)
        {
            this.Grant = grant;
        }

        public PersistedGrant Grant { get; set; }
    }
}
