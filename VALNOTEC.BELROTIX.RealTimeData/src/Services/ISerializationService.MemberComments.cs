/*
 * Serializes objects to strings and back, and the Type overload covers types known only at
 * runtime.
 */
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.Services
{
    public interface ISerializationService
    {
        string SerializeObject<T>(T source);
        T DeserializeObject<T>(string source);
        object DeserializeObject(Type target, string source);
    }
}
