using VALNOTEC.BELROTIX.RealTimeData.Outgoing.Dto;
using VALNOTEC.BELROTIX.RealTimeData.Services;
using VALNOTEC.BELROTIX.RealTimeData.Sockets;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData.Outgoing.Services
{
    /// <summary>
    /// Sends to a single socket, either a raw string or an object serialized through the shared
    /// service.
    /// </summary>
    public class DefaultSocketMessageService : ISocketMessageService
    {
        private ISerializationService serializationService;

        public DefaultSocketMessageService(ISerializationService serializationService)
        {
            this.serializationService = serializationService;
        }

        public async Task SendMessageAsync(Socket socket, object source)
        {
            var message = this.serializationService.SerializeObject(source);
            await SendMessageAsync(socket, message);
        }

        /// <summary>
        /// Strings are sent as-is; this overload is chosen over the object one whenever the
        /// argument is typed as string.
        /// </summary>
        public async Task SendMessageAsync(Socket socket, string message)
        {
            await socket.SendMessageAsync(message);
        }

        public async Task SendResultResponse(Socket target, RealTimeDataResponseStatus status, string handler, object payload, string message = null)
        {
            var response = new ResponseMessageDto
            {
                Success = status == RealTimeDataResponseStatus.Success,
                Status = (int)status,
                Handler = handler,
                Payload = payload,
                Message = message ?? status.ToString(),
            };

            await SendMessageAsync(target, response);
        }
    }
}
