using VALNOTEC.BELROTIX.RealTimeData.Configuration;
using VALNOTEC.BELROTIX.RealTimeData.Incoming.Services;
using VALNOTEC.BELROTIX.RealTimeData.Outgoing.Services;
using VALNOTEC.BELROTIX.RealTimeData.Sockets;
using Microsoft.Extensions.Options;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    /// <summary>
    /// Runs the whole pipeline for one incoming message: parse, authorize, create the handler,
    /// build the payload, handle, then reply with a status.
    /// </summary>
    public class DefaultIncomingDataHandlerInvoker : IIncomingDataHandlerInvoker
    {
        private ISocketMessageService messageService; 
        private ITokenValidationService tokenValidator;
        private IIncomingDataParser incomingDataParser;
        private IIncomingDataHandlerManager handlerManager;
        private IIncomingDataHandlerFactory handlerFactory;
        private IIncomingDataPayloadFactory payloadFactory;
        /// <summary>
        /// Copied from RequireAuthorization. When false, every message is let through without a
        /// token check.
        /// </summary>
        private bool requireAuthorization;

        public DefaultIncomingDataHandlerInvoker(
            IOptions<RealTimeDataOptions> options,
            IIncomingDataHandlerManager handlerManager, 
            IIncomingDataHandlerFactory handlerFactory, 
            IIncomingDataPayloadFactory payloadFactory, 
            IIncomingDataParser incomingDataParser, 
            ISocketMessageService messageService,
            ITokenValidationService tokenValidator)
        {
            this.handlerManager = handlerManager;
            this.handlerFactory = handlerFactory;
            this.payloadFactory = payloadFactory;
            this.incomingDataParser = incomingDataParser;
            this.messageService = messageService;
            this.tokenValidator = tokenValidator;
            this.requireAuthorization = options.Value.RequireAuthorization;
        }

        public void InvokeOnDisconnectHandlers(Socket source)
        {
            foreach(var handler in this.handlerManager.GetOnDisconnectHandlers())
            {
                var instance = this.handlerFactory.Create(handler);
                // Disconnect handlers receive a null payload and are called in load order.
                instance.Handle(source, null);
            }
        }

        public async Task Invoke(Socket source, string rawIncomingData)
        {
            // Declared outside the try so a bad-request reply can echo the payload if it was
            // already built.
            object payload = null;
            try
            {
                var data = incomingDataParser.Parse(rawIncomingData);
                if (!await Authorize(data.Token))
                {
                    // The rejected payload is sent back as its raw JSON string.
                    await this.messageService.SendUnauthorizeResultResponse(source, data.Handler,data.SerializedPayload);
                    return;
                }

                var handler = handlerFactory.Create(data.HandlerInfo);
                if (handler == null)
                {
                    throw new IncomingDataException(data.Handler, "No handler found.");
                }

                payload = payloadFactory.Create(handler.DataType, data.SerializedPayload);
                // Handle is called synchronously; its exceptions fall to the general catch and
                // produce an Error reply.
                handler.Handle(source, payload);

                await this.messageService.SendSucessResultResponse(source, data.Handler, payload);
            }
            catch (IncomingDataException ex)
            {
                await this.messageService.SendBadRequestResultResponse(source, ex.Handler, payload, ex.Message);
            }
            catch (Exception ex)
            {
                await this.messageService.SendErrorResultResponse(source, null, null, ex.Message);
            }
        }

        private async Task<bool> Authorize(string token)
        {
            var canPass = !this.requireAuthorization;
            if(!canPass)
            {
                canPass = await this.tokenValidator.Validate(token);
            }
            return canPass;
        }
    }
}
