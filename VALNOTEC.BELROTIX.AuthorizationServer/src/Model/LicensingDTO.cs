/*
 * Holds license state for transfer. This covers the key, type and status, session counts, expiry
 * and signature dates, database names and ids, challenge data, and flags for which license actions
 * are allowed.
 */
using System;
namespace VALNOTEC.BELROTIX.AuthorizationServer.Model
{
    public sealed class LicensingDTO
    {
        public string registrationKey { get; set; }
        public string licenseKeyType { get; set; }
        public string licenseStatus { get; set; }
        public int totalSessions { get; set; }
        public int activeSessions { get; set; }
        public DateTimeOffset? expirationDate { get; set; }
        public string dbServerName { get; set; }
        public string dbName { get; set; }
        public DateTimeOffset? signatureDate { get; set; }
        public string licensingId { get; set; }
        public string installationId { get; set; }
        public bool hasRegistrationData { get; set; }
        public bool hasActivationData { get; set; }
        public string type { get; set; }
        public string challengeKey { get; set; }
        public string processType { get; set; }

        public bool allowActivate { get; set; }
        public bool allowDeactivate { get; set; }
        public bool allowSync { get; set; }
        public bool allowByCodes { get; set; }
        public bool forceByCodes { get; set; }
    }

    /// <summary>
    /// Holds the database server and database name. The licensing services format these two through
    /// RegistrationStrings.AlgorithmFormat when activating or building a challenge key.
    /// </summary>
    public sealed class DBInfo
    {
        public string ServerName { get; set; }
        public string DBName { get; set; }
    }
}
