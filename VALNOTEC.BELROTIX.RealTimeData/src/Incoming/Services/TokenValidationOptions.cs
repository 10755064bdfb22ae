namespace VALNOTEC.BELROTIX.RealTimeData.Incoming.Services
{
    /// <summary>
    /// Settings for introspection: the authority base address and the API credentials.
    /// </summary>
    public class TokenValidationOptions
    {
        public string Authority { get; set; }
        public string ApiName { get; set; }
        public string ApiSecret { get; set; }
    }
}
