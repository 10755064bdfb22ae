using VALNOTEC.BELROTIX.RealTimeData.Sockets;
using Microsoft.AspNetCore.Http;
using System.IO;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData
{
    /// <summary>
    /// Accepts WebSocket upgrades and pumps each connection's frames into the handler; any other
    /// request passes to the next middleware untouched.
    /// </summary>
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

            // The request stays in this middleware for the connection's whole life, because Invoke
            // only returns once the receive loop ends.
            WebSocket socket = await context.WebSockets.AcceptWebSocketAsync();

            webSocketHandler.OnConnected(socket);

            // Each handler call is awaited before the loop reads the next frame.
            try
            {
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
            catch (WebSocketException)
            {
                await webSocketHandler.OnDisconnected(socket);
            }
        }

        private async Task Receive(WebSocket socket,
            System.Func<WebSocketReceiveResult, byte[], Task> handleMessage)
        {
            // One 8192-byte buffer per connection is reused for every frame. A longer text message
            // arrives in several frames, which are joined and handled as one message.
            var buffer = new byte[8192];
            using (var stream = new MemoryStream())
            {
                // The loop stops once a close frame moves the socket out of the Open state.
                while (socket.State == WebSocketState.Open)
                {
                    var message = await socket.ReceiveAsync(new System.ArraySegment<byte>(buffer),
                        System.Threading.CancellationToken.None);
                    if (message.MessageType == WebSocketMessageType.Close)
                    {
                        await handleMessage(message, buffer);
                        continue;
                    }
                    stream.Write(buffer, 0, message.Count);
                    if (!message.EndOfMessage)
                    {
                        continue;
                    }
                    var whole = stream.ToArray();
                    stream.SetLength(0);
                    await handleMessage(new WebSocketReceiveResult(whole.Length, message.MessageType, true), whole);
                }
            }
        }
    }
}
