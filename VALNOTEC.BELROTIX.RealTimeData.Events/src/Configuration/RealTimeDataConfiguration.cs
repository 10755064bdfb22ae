using System;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Configuration;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Source;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.RealTimeData.Configuration
{
    /// <summary>
    /// Joins the three real-time data parts: the socket core, the source subscriptions and the
    /// pushed events.
    /// </summary>
    public static class RealTimeDataConfiguration
    {
        public static IServiceCollection AddRealTimeData<TSourceRepository>(IServiceCollection services, IConfiguration configuration)
            where TSourceRepository : class, IRealTimeDataSourceRepository
        {
            services.AddRealTimeDataCore(configuration);
            services.AddRealTimeDataSourceSubscription<TSourceRepository>();
            services.AddRealTimeDataEvents();

            return services;
        }

        /// <summary>
        /// Serves the WebSocket connections on the given path and loads the subscription handlers.
        /// </summary>
        public static IApplicationBuilder UseRealTimeData(IApplicationBuilder app, string path, IServiceProvider serviceProvider)
        {
            app.UseWebSockets();
            app.Map(path, events => events.UseMiddleware<RealTimeDataMiddleware>());

            return app.ConfigureSourceSubscription(serviceProvider);
        }
    }
}
