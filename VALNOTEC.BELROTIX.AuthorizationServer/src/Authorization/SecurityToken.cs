/*
 * A plain settable carrier for a user id, session and resource, all strings.
 */
namespace VALNOTEC.BELROTIX.AuthorizationServer.Authorization
{
    public sealed class SecurityToken
    {
        public string UserId { get; set; }
        public string Session { get; set; }
        public string Resource { get; set; }

        public SecurityToken() { }
    }
}
