namespace VALNOTEC.BELROTIX.RealTimeData.Outgoing.Dto
{
    /// <summary>
    /// Wire shape of every status reply; it is serialized as camelCase JSON.
    /// </summary>
    public class ResponseMessageDto
    {
        public string Handler { get; set; }
        public bool Success { get; set; }
        /// <summary>
        /// Numeric value of RealTimeDataResponseStatus.
        /// </summary>
        public int Status { get; set; }
        public string Message { get; set; }
        public object Payload { get; set; }
    }
}
