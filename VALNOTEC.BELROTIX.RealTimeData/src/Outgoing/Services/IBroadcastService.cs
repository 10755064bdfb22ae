/*
 * Sends an object to sockets, with one overload narrowing the targets to those the filter returns
 * true for.
 */
using VALNOTEC.BELROTIX.RealTimeData.Sockets;

using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData.Outgoing.Services
{
    public interface IBroadcastService
    {
        Task Broadcast(object source);
        Task Broadcast(Func<Socket, bool> filter, object source);
    }
}
