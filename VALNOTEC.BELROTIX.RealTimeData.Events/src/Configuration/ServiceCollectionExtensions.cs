/*
 * Registers the push events service as transient, so each resolution gets a new instance; its
 * three constructor dependencies must be registered separately.
 */
using VALNOTEC.BELROTIX.RealTimeData.Events;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.RealTimeData.Configuration
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddRealTimeDataEvents(this IServiceCollection services)
        {
            services.AddTransient<RealTimeDataPushEventsService>();

            return services;
        }
    }
}
