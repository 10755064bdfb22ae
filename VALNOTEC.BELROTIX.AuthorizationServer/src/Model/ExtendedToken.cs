/*
 * Extends the IdentityServer4 Token with the caller's remote IP address, user agent and session
 * id. Both constructors pass straight through to the base.
 */
using IdentityServer4.Models;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Model
{
    public class ExtendedToken : Token
    {
        public ExtendedToken()
        {
        }

        public ExtendedToken(string tokenType)
            : base(tokenType)
        {
        }

        public string RemoteIPAddress { get; set; }

        public string UserAgent { get; set; }

        public string SessionId { get; set; }
    }
}
