namespace VALNOTEC.ProPricer.Registration.Helpers
{
    /// <summary>
    /// One licence or connection record of the session log.
    /// </summary>
    internal sealed class LogData
    {
        public string InstallationId { get; set; }
    }
}
