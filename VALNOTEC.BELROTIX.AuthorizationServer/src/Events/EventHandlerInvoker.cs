/*
 * Dispatches an event to every handler type the manager knows whose IEventHandler<> argument
 * equals the event's runtime type. Each match is created anew per raise, given the service
 * provider as its only constructor argument, and its Handle awaited in turn through dynamic
 * binding.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Events
{
    public sealed class EventHandlerInvoker : IEventHandlerInvoker
    {
        private readonly IServiceProvider serviceProvider;
        public EventHandlerInvoker(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        public async Task Raise<T>(T @event) where T : AuthorizationEvent
        {
            // The runtime type, not T, is the key, so a handler for a base event type does not
            // match a derived event.
            var key = @event.GetType();
            var manager = serviceProvider.GetRequiredService<IEventHandlerManager>();
            var handlers = manager.GetEventHandlers();

            foreach (var handler in handlers)
            {
                if (handler.GetInterfaces().Any(x => x.GetTypeInfo().IsGenericType && x.GetGenericTypeDefinition() == typeof(IEventHandler<>) && x.GenericTypeArguments[0] == key))
                {
                    try
                    {
                        dynamic instance = Activator.CreateInstance(handler, new object[] { this.serviceProvider });
                        // Any exception from creating or running a handler is swallowed, so one
                        // failing handler neither stops the others nor reaches the caller.
                        await instance.Handle(@event);
                    }   
                    catch
                    {
                    }
                }
            }
        }
    }
}
