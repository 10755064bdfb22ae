namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    /// <summary>
    /// The parsed envelope of one incoming message.
    /// </summary>
    public class IncomingData
    {
        public string Token { get; set; } 
        public string Handler { get; set; }
        public string SerializedPayload { get; set; }
        public IncomingDataHandlerInfo HandlerInfo { get; set; }
    }
}
