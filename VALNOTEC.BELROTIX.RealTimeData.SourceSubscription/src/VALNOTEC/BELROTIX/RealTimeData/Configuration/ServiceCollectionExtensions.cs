/*
 * Registers the subscription services with a source repository chosen by the caller.
 * SubscriptionManager and the processor manager are singletons, so handlers and the outgoing
 * service share one subscription table. The entry assembly is scanned for processors once, on
 * first resolve.
 */
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Services;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Source;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Subscription;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.RealTimeData.Configuration
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddRealTimeDataSourceSubscription<TSourceRepository>(this IServiceCollection services)
            where TSourceRepository : class, IRealTimeDataSourceRepository
        {
            services.AddSingleton<SubscriptionManager>();
            services.AddSingleton<IRealTimeDataSourceRepository, TSourceRepository>();
            // Transient, yet every instance gets the same singleton SubscriptionManager.
            services.AddTransient<ISourceSubscriptionOutgoingDataService, DefaultSourceSubscriptionOutgoingDataService>();
            services.AddTransient<ISessionProvider, DefaultSessionProvider>();
            services.AddSingleton<ISubscriptionPayloadProcessorManager, DefaultSubscriptionPayloadProcessorManager>();
            return services;
        }
    }
}
