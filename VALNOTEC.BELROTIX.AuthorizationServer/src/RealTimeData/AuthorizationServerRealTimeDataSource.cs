namespace VALNOTEC.BELROTIX.AuthorizationServer.RealTimeData
{
    /// <summary>
    /// Enumeration for the Real Time Data Subscription Sources for this API
    /// </summary>
    public enum AuthorizationServerRealTimeDataSource
    {
        /// <summary>
        /// Subscription on the active sessions on the BelroTix pricing process
        /// </summary>
        ActiveSessions,

        /// <summary>
        /// Subscription on the revocation tokens performed by a user on the BelroTix pricing process
        /// </summary>
        AccessTokenRevokation
    }
}
