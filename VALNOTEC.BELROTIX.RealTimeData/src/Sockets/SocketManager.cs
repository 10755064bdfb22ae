using System.Net.WebSockets;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.RealTimeData.Sockets
{
    /// <summary>
    /// Registry of live connections keyed by Guid. The concurrent dictionary lets connections add
    /// and remove themselves while broadcasts enumerate.
    /// </summary>
    public class SocketManager
    {
        public Socket GetSocketById(Guid id)
        {
            Socket found = null;

            if (this.items.TryGetValue(id, out found))
            {
                return found;
            }

            return null;
        }

        public Socket GetSocket(WebSocket socket)
        {
            // Linear scan by reference equality, so the cost grows with the number of connections.
            return this.items.FirstOrDefault(i => i.Value.Is(socket)).Value;
        }

        public IEnumerable<Socket> Items => this.items.Values;

        public Socket Add(WebSocket socket)
        {
            var item = Socket.Factory.CreateSocket(socket);
            // With a fresh Guid this insert does not collide in practice.
            this.items.TryAdd(item.Id, item);
            return item;
        }

        public async Task RemoveAsync(Guid id)
        {
            this.items.TryRemove(id, out Socket result);
            // Closes only after removal, so a broadcast already under way may still see the socket
            // until it closes.
            await result.CloseAsync();
        }

        /// <summary>
        /// Returns null when the WebSocket is not registered, for example after an earlier removal.
        /// </summary>
        public async Task<Socket> RemoveAsync(WebSocket socket)
        {
            var item = GetSocket(socket);
            if (item == null)
            {
                return null;
            }

            await RemoveAsync(item);
            return item;
        }

        public async Task RemoveAsync(Socket item)
        {
            await RemoveAsync(item.Id);
        }

        private ConcurrentDictionary<Guid, Socket> items = new ConcurrentDictionary<Guid, Socket>();
    }
}
