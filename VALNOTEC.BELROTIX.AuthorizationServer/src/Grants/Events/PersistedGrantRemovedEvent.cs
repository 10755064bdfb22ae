/*
 * Carries a persisted grant that was removed; the grant stays settable after construction, and the
 * version and timestamp are inherited.
 */
using VALNOTEC.BELROTIX.AuthorizationServer.Events;
using IdentityServer4.Models;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Grants.Events
{
    public class PersistedGrantRemovedEvent : AuthorizationEvent
    {
        public PersistedGrantRemovedEvent(PersistedGrant grant)
        {
            this.Grant = grant;
        }

        public PersistedGrant Grant { get; set; }
    }
}
