using System;

namespace VALNOTEC.BELROTIX.RealTimeData.Services
{
    /// <summary>
    /// Abstraction over JSON serialization, used both for incoming payloads and for outgoing
    /// replies.
    /// </summary>
    public interface ISerializationService
    {
        string SerializeObject<T>(T source);
        T DeserializeObject<T>(string source);
        object DeserializeObject(Type target, string source);
    }
}
