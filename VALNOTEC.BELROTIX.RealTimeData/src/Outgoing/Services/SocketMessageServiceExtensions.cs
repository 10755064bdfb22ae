using VALNOTEC.BELROTIX.RealTimeData.Outgoing.Dto;
using VALNOTEC.BELROTIX.RealTimeData.Sockets;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData.Outgoing.Services
{
    /// <summary>
    /// Shorthands that fix the status for SendResultResponse.
    /// </summary>
    public static class SocketMessageServiceExtensions
    {
        public static async Task SendSucessResultResponse(this ISocketMessageService service, Socket target, string handler, object payload, string message = null)
        {
            await service.SendResultResponse(target, RealTimeDataResponseStatus.Success, handler, payload, message);
        }

        public static async Task SendErrorResultResponse(this ISocketMessageService service, Socket target, string handler, object payload, string message = null)
        {
            await service.SendResultResponse(target, RealTimeDataResponseStatus.Error, handler, payload, message);
        }

        public static async Task SendUnauthorizeResultResponse(this ISocketMessageService service, Socket target, string handler, object payload, string message = null)
        {
            await service.SendResultResponse(target, RealTimeDataResponseStatus.Unauthorize, handler, payload, message);
        }

        public static async Task SendBadRequestResultResponse(this ISocketMessageService service, Socket target, string handler, object payload = null, string message = null)
        {
            await service.SendResultResponse(target, RealTimeDataResponseStatus.BadRequest, handler, payload, message);
        }
    }
}
