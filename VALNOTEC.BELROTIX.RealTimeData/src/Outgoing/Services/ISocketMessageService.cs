/*
 * Sends a string or an object to one socket. It also sends result responses that pair a
 * RealTimeDataResponseStatus with a handler name, a payload and an optional message.
 */
using VALNOTEC.BELROTIX.RealTimeData.Outgoing.Dto;
using VALNOTEC.BELROTIX.RealTimeData.Sockets;

using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData.Outgoing.Services
{
    public interface ISocketMessageService
    {
        Task SendMessageAsync(Socket socket, string source);
        Task SendMessageAsync(Socket socket, object source);
        Task SendResultResponse(Socket target, RealTimeDataResponseStatus status, string handler, object payload, string message =null);
    }
}
