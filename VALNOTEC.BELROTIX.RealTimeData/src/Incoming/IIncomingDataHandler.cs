/*
 * Contract for a named handler that takes a DataType payload from a socket and gets its services
 * through InitializeServices.
 */
using VALNOTEC.BELROTIX.RealTimeData.Sockets;

using System;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    public interface IIncomingDataHandler
    {
        string Name { get; }
        Type DataType { get; }
        void Handle(Socket source, object payload);
        void InitializeServices(IServiceProvider serviceProvider);
    }
}
