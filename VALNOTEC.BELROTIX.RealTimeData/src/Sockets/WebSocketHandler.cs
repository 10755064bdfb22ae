using VALNOTEC.BELROTIX.RealTimeData.Incoming;
using VALNOTEC.BELROTIX.RealTimeData.Outgoing.Dto;
using VALNOTEC.BELROTIX.RealTimeData.Services;
using System;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData.Sockets
{
    /// <summary>
    /// Bridges raw WebSocket events to the connection registry and the message invoker.
    /// </summary>
    public class WebSocketHandler
    {
        private IIncomingDataHandlerInvoker handlerInvoker;
        private ISerializationService serializator;
        private SocketManager manager;

        public WebSocketHandler(SocketManager manager, IIncomingDataHandlerInvoker handlerInvoker, ISerializationService serializator)
        {
            this.manager = manager;
            this.handlerInvoker = handlerInvoker;
            this.serializator = serializator;
        }

        public virtual void OnConnected(WebSocket socket)
        {
            this.manager.Add(socket);
        }

        public async Task OnDisconnected(WebSocket socket)
        {
            // Disconnect handlers get the Socket before it is removed and closed. Source is null
            // if the socket was never registered.
            var source = this.manager.GetSocket(socket);
            handlerInvoker.InvokeOnDisconnectHandlers(source);
            await this.manager.RemoveAsync(socket);
        }

        public async Task Receive(WebSocket socket, WebSocketReceiveResult result, byte[] buffer)
        {
            try
            {
                // Only result.Count bytes are valid; the rest of the shared buffer holds leftovers
                // from earlier frames.
                var message = Encoding.UTF8.GetString(buffer, 0, result.Count);
                var source = this.manager.GetSocket(socket);
                if (source == null)
                {
                    throw new Exception("Invalid Socket");
                }

                await this.handlerInvoker.Invoke(source, message);
            }
            catch(Exception ex)
            {
                await SendErrorResultResponse(socket, ex.Message);
            }
        }

        private async Task SendErrorResultResponse(WebSocket socket, string message)
        {
            // Sending on a socket that is not open would throw again, so the error reply is
            // dropped in that case.
            if (socket?.State == WebSocketState.Open)
            {
                var payload = new ResponseMessageDto { Success = false, Handler = "NA", Message = message };
                var serializedResponse = serializator.SerializeObject(payload);
                var bytes = Encoding.UTF8.GetBytes(serializedResponse);
                await socket.SendAsync(new System.ArraySegment<byte>(bytes, 0, bytes.Length), WebSocketMessageType.Text, true, System.Threading.CancellationToken.None);
            }      
        }
    }
}
