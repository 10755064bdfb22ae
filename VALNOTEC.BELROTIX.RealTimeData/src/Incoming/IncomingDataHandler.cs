/*
 * Provides a base for handlers of one payload type. Handle casts the untyped payload to TPayload,
 * validates it, passes it through an overridable preprocessing step, and then hands it with the
 * source socket to the subclass's HandleCore. InitializeServices forwards a service provider to a
 * hook that does nothing unless overridden.
 */
using System;
using VALNOTEC.BELROTIX.RealTimeData.Sockets;

namespace VALNOTEC.BELROTIX.RealTimeData.Incoming
{
    public abstract class IncomingDataHandler<TPayload> : IIncomingDataHandler
        where TPayload : class
    {
        public Type DataType
        {
            get { return typeof(TPayload); }
        }

        protected abstract void HandleCore(Socket source, TPayload payload);

        public IncomingDataHandler(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public void InitializeServices(System.IServiceProvider serviceProvider)
        {
            this.InitializeServicesCore(serviceProvider);
        }

        protected virtual void InitializeServicesCore(System.IServiceProvider serviceProvider)
        {

        }

        public void Handle(Socket source, object payload)
        {
            // The as cast gives null for a payload of another type, so a mismatched payload
            // reaches ValidatePayload as null. The default check then throws IncomingDataException
            // carrying this handler's Name.
            var typedPayload = payload as TPayload;
            ValidatePayload(typedPayload);
            HandleCore(source, PreProcessPayload(typedPayload));
        }

        protected virtual void ValidatePayload(TPayload payload)
        {
            if (payload == null)
            {
                throw new IncomingDataException(this.Name, "Invalid payload.");
            }
        }

        protected virtual TPayload PreProcessPayload(TPayload payload)
        {
            return payload;
        }
    }
}
