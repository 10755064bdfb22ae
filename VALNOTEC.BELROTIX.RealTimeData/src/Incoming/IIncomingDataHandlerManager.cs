/*
 * Keeps handler registrations, which can be looked up by a handler string or listed as disconnect
 * handlers. Entries are added one at a time or loaded from an assembly.
 */
using System.Collections.Generic;
using System.Reflection;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    public interface IIncomingDataHandlerManager
    {
        IncomingDataHandlerInfo GetHandlerInfo(string handler);
        IEnumerable<IncomingDataHandlerInfo> GetOnDisconnectHandlers();
        void AddHandler(IncomingDataHandlerInfo handler);
        void LoadFrom(Assembly source);
    }
}
