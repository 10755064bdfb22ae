using VALNOTEC.BELROTIX.RealTimeData.Services;
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    public class DefaultIncomingDataPayloadFactory : IIncomingDataPayloadFactory
    {
        private ISerializationService serializer;

        public DefaultIncomingDataPayloadFactory(ISerializationService serializer)
        {
            this.serializer = serializer;
        }

        /// <summary>
        /// Turns the raw payload JSON into an instance of the handler's declared data type.
        /// </summary>
        public object Create(Type type, string data)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // An empty payload is BadRequest, not a null payload.
            if (string.IsNullOrEmpty(data))
            {
                throw new IncomingDataException("No Payload found.");
            }

            return this.serializer.DeserializeObject(type, data);
        }
    }
}
