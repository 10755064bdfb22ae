using System;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    /// <summary>
    /// Marks a handler type so it is also run when a socket disconnects.
    /// </summary>
    public class OnDisconnectHandlerAttribute : Attribute
    {
       
    }
}
