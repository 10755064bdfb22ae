/*
 * Turns a raw incoming string into a structured IncomingData value.
 */
namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    public interface IIncomingDataParser
    {
        IncomingData Parse(string rawData);
    }
}
