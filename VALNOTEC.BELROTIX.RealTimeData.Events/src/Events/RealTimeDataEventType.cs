/*
 * Marks an event as one change or a batch, and is sent by name.
 */
namespace VALNOTEC.BELROTIX.RealTimeData.Events
{
    public enum RealTimeDataEventType
    {
        Standard,
        Batch
    }
}
