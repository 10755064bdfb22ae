namespace VALNOTEC.BELROTIX.RealTimeData.Configuration
{
    public class RealTimeDataOptions
    {
        /// <summary>
        /// Authorization is on unless it is turned off explicitly.
        /// </summary>
        public RealTimeDataOptions()
        {
            RequireAuthorization = true;
        }
        /// <summary>
        /// Defines whether or not the <see cref="RealTimeData"/> middleware should enforce JWT-Token authentication.
        /// </summary>
        public bool RequireAuthorization { get; set; }
    }
}
