using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.WebSockets;

namespace VALNOTEC.BELROTIX.RealTimeData.Sockets
{
    /// <summary>
    /// Wraps one accepted WebSocket and gives it a random Guid, which SocketManager uses as its
    /// key.
    /// </summary>
    public class Socket
    {
        private WebSocket source;

        private readonly System.Threading.SemaphoreSlim sendLock = new System.Threading.SemaphoreSlim(1, 1);

        private Socket(Guid id, WebSocket socket)
        {
            // An empty Guid would collide as a key and a null source would fail on the first send,
            // so both are refused.
            if (id == Guid.Empty || socket == null)
            {
                throw new System.ArgumentException();
            }

            this.Id = id;
            this.source = socket;
        }

        public Guid Id { get; private set; }

        public bool Is(WebSocket item)
        {
            return this.source == item;
        }

        /// <summary>
        /// A socket that is no longer open is skipped with no error, so a broadcast does not fail
        /// on a peer that has closed.
        /// </summary>
        internal async Task SendMessageAsync(string message)
        {
            if (this.source.State != WebSocketState.Open)
            {
                return;
            }

            var bytes = Encoding.UTF8.GetBytes(message);
            await this.sendLock.WaitAsync();
            try
            {
                await this.source.SendAsync(new System.ArraySegment<byte>(bytes, 0, bytes.Length), WebSocketMessageType.Text, true, System.Threading.CancellationToken.None);
            }
            finally
            {
                this.sendLock.Release();
            }
        }

        public async Task CloseAsync()
        {
            await this.source.CloseAsync(WebSocketCloseStatus.NormalClosure, "Closed", System.Threading.CancellationToken.None);
        }

        /// <summary>
        /// The only way to create a Socket, since the constructor is private. It always assigns a
        /// fresh Guid.
        /// </summary>
        public class Factory
        {
            public static Socket CreateSocket(WebSocket socket)
            {
                return new Socket(Guid.NewGuid(), socket);
            }
        }
    }
}
