/*
 * Describes one granted session for display: who holds it, the client and grant type, when it was
 * granted and when it expires, and the browser, operating system and address it came from.
 */
using System;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Model
{
    public class ActiveSessionDTO
    {
        public string Key { get; set; }

        public string UserId { get; set; }

        public string UserEmail { get; set; }

        public string UserName { get; set; }

        public DateTimeOffset ExpiresOn { get; set; }

        public DateTimeOffset GrantedOn { get; set; }

        public string ClientName { get; set; }

        public string GrantType { get; set; }

        public string UserAgent { get; set; }

        public string Browser { get; set; }

        public string BrowserVersion { get; set; }

        public string OS { get; set; }

        public string OSVersion { get; set; }

        public string RemoteIPAddress { get; set; }

        public string SessionId { get; set; }

        /// <summary>
        /// Only grants whose GrantType matches "reference_token" report as revocable. The value is
        /// computed on every read and has no setter.
        /// </summary>
        public bool AllowRevoke { get { return StringUtils.IsMatch(GrantType, "reference_token"); } }

        public bool IsCurrentSession { get; set; }
    }
}
