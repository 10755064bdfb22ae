using VALNOTEC.BELROTIX.RealTimeData.Services;
using VALNOTEC.BELROTIX.RealTimeData.Sockets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData.Outgoing.Services
{
    /// <summary>
    /// Serializes a payload once and sends the same string to each target in turn.
    /// </summary>
    public class DefaultBroadCastService : IBroadcastService
    {
        private readonly ISerializationService serializer;
        private readonly SocketManager socketManager;
        private readonly ISocketMessageService messageService;

        public DefaultBroadCastService(SocketManager socketManager, ISerializationService serializer, ISocketMessageService messageService)
        {
            this.serializer = serializer;
            this.socketManager = socketManager;
            this.messageService = messageService;
        }

        public async Task Broadcast(object source)
        {
            await Broadcast(socketManager.Items, source);
        }

        public async Task Broadcast(Func<Socket, bool> filter, object source)
        {
            await Broadcast(socketManager.Items.Where(filter), source);
        }

        /// <summary>
        /// Sends run one after another, so one slow socket delays every later recipient. Zero
        /// matching sockets means nothing is sent.
        /// </summary>
        private async Task Broadcast(IEnumerable<Socket> sockets, object source)
        {
            var message = serializer.SerializeObject(source);
            foreach (var target in sockets)
            {
                await messageService.SendMessageAsync(target, message);
            }
        }
    }
}
