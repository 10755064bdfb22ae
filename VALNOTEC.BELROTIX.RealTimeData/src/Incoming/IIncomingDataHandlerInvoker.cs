/*
 * Routes raw text from a socket to its handler asynchronously, and runs the disconnect handlers
 * for that socket.
 */
using VALNOTEC.BELROTIX.RealTimeData.Sockets;

using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    public interface IIncomingDataHandlerInvoker
    {
        Task Invoke(Socket source, string rawData);
        void InvokeOnDisconnectHandlers(Socket source);
    }
}
