using Newtonsoft.Json.Linq;
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    /// <summary>
    /// Reads the envelope fields Handler, Token and Payload, with property names matched
    /// case-insensitively.
    /// </summary>
    public class DefaultIncomingDataParser : IIncomingDataParser
    {
        private IIncomingDataHandlerManager handlerManager;

        public DefaultIncomingDataParser(IIncomingDataHandlerManager handlerManager)
        {
            this.handlerManager = handlerManager;
        }

        public IncomingData Parse(string rawIncomingData)
        {
            var result = new IncomingData();
            Parse(result, rawIncomingData);
            return result;
        }
        private void Parse(IncomingData result, string rawIncomingData)
        {
            // Malformed JSON throws a Newtonsoft exception here, which becomes an Error reply
            // rather than BadRequest.
            var request = JObject.Parse(rawIncomingData);

            result.Handler = GetPropertyValue(request, "Handler");
            result.Token = GetPropertyValue(request, "Token");
            result.SerializedPayload = GetSerializedPayload(request);

            // The handler is checked only after Token and Payload are read.
            if (string.IsNullOrEmpty(result.Handler))
            {
                throw new IncomingDataException("No handler specified.");
            }
            
            var handlerInfo = this.handlerManager.GetHandlerInfo(result.Handler);
            if (handlerInfo == null)
            {
                throw new IncomingDataException(result.Handler, "No matching handler found.");
            }

            result.HandlerInfo = handlerInfo;
        }

        private string GetPropertyValue(JObject request, string propertyName)
        {
            var property = GetProperty(request, propertyName);
            return property?.Value<string>();
        }

        private string GetSerializedPayload(JObject request)
        {
            // A missing Payload gives a null token and a null serialized payload.
            return GetProperty(request, "Payload")?.ToString();
        }

        private JToken GetProperty(JObject request, string propertyName)
        {
            return request.GetValue(propertyName, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
