/*
 * Builds a live IIncomingDataHandler instance from the IncomingDataHandlerInfo describing it.
 */
namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    public interface IIncomingDataHandlerFactory
    {
        IIncomingDataHandler Create(IncomingDataHandlerInfo info);
    }
}
