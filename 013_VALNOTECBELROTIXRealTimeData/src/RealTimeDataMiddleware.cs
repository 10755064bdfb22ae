/*
 * ASP.NET Core middleware that accepts WebSocket upgrade requests and keeps reading until the
 * socket leaves the Open state. It passes text frames to WebSocketHandler and close frames to its
 * disconnect logic. Other requests go straight on to the next middleware, while a WebSocket
 * request stays inside Invoke for the whole life of its connection.
 */
using VALNOTEC.BELROTIX.RealTimeData.Sockets;
using Microsoft.AspNetCore.Http;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData
{
    public class RealTimeDataMiddleware
    {
        private readonly RequestDelegate next;

        private WebSocketHandler webSocketHandler { get; set; }

        public RealTimeDataMiddleware(RequestDelegate next, WebSocketHandler webSocketHandler)
        {
            this.next = next;
            this.webSocketHandler = webSocketHandler;
        }

        public async Task Invoke(HttpContext context)
        {
            if (!context.WebSockets.IsWebSocketRequest)
            {
                await next.Invoke(context);
                return;
            }

            WebSocket ws = await context.WebSockets.AcceptWebSocketAsync();
            var socket = ws;

            // The socket is registered before reading starts, so WebSocketHandler can map incoming
            // frames to their Socket record.
            webSocketHandler.OnConnected(socket);

            await Receive(socket, async (result, buffer) =>
            {
                if (result.MessageType == WebSocketMessageType.Text)
                {
                    await webSocketHandler.Receive(socket, result, buffer);
                }
                else if (result.MessageType == WebSocketMessageType.Close)
                {
                    await webSocketHandler.OnDisconnected(socket);
                }
            });
        }

        private async Task Receive(WebSocket socket,
            System.Action<WebSocketReceiveResult, byte[]> handleMessage)
        {
            // One 8192-byte buffer is reused for each receive, and only the first result.Count
            // bytes belong to the current frame.
            var buffer = new byte[8192];
            while (socket.State == WebSocketState.Open)
            {
                var message = await socket.ReceiveAsync(new System.ArraySegment<byte>(buffer),
                    System.Threading.CancellationToken.None);
                handleMessage(message, buffer);
            }
        }
    }
}
