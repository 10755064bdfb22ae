/*
 * Registers the event system: one manager per service provider, so the handler-type scan runs
 * once, and a fresh invoker per resolution.
 */
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Events.Configuration
{
    public static class EventsConfiguration
    {
        public static IServiceCollection AddEvents(this IServiceCollection services)
        {
            services.AddSingleton<IEventHandlerManager, EventHandlerManager>();
            services.AddTransient<IEventHandlerInvoker, EventHandlerInvoker>();
            return services;
        }
    }
}
