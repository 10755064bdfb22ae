namespace VALNOTEC.BELROTIX.AuthorizationServer.Model
{
    /// <summary>
    /// Request body carrying the session keys to revoke.
    /// </summary>
    public class RevokeActiveSessions
    {
        /// <summary>
        /// May be null when omitted from the request.
        /// </summary>
        public string[] ActiveSessions { get; set; }
    }
}
