using System;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    /// <summary>
    /// Builds a new handler instance for every call, through a constructor that takes the handler
    /// name.
    /// </summary>
    public class DefaultIncomingDataHandlerFactory : IIncomingDataHandlerFactory
    {
        IServiceProvider serviceProvider;

        public DefaultIncomingDataHandlerFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public IIncomingDataHandler Create(IncomingDataHandlerInfo info)
        {
            // The handler type must have a public constructor taking a single string. If the type
            // does not implement IIncomingDataHandler, result is null and the next line throws.
            var result = Activator.CreateInstance(info.HandlerType, info.Name) as IIncomingDataHandler;
            result.InitializeServices(serviceProvider);
            return result;
        }
    }
}
