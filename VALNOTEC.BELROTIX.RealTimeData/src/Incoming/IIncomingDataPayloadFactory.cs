/*
 * Builds a payload object of the given type from string data.
 */
using System;


namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    public interface IIncomingDataPayloadFactory
    {
        object Create(Type type, string data);
    }
}
