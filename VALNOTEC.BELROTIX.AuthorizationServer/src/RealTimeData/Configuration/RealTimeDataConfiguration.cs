/*
 * Wires the shared real-time data library into this server. Services are registered with this
 * server's source repository and token validator. At startup, the payload processors from this
 * assembly are loaded before the library is attached at the "/events" path.
 */
using VALNOTEC.BELROTIX.RealTimeData.Configuration;
using VALNOTEC.BELROTIX.RealTimeData.Incoming.Services;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.AuthorizationServer.RealTimeData.Configuration
{
    public static class RealTimeDataConfiguration
    {
        public static IServiceCollection AddRealTimeData(this IServiceCollection services, IConfiguration configuration)
        {
            global::VALNOTEC.BELROTIX.RealTimeData.Configuration.RealTimeDataConfiguration.AddRealTimeData<RealTimeDataSourceRepository>(services, configuration);
            // Registered twice as transient, once for each interface of that name, so every
            // resolution of either interface gets a new TokenValidationService.
            services.AddTransient<ITokenValidationService, TokenValidationService>();
            // The /events socket checks its tokens through the same service.
            services.AddTransient<VALNOTEC.BELROTIX.RealTimeData.Incoming.Services.ITokenValidationService, TokenValidationService>();
            return services;
        }

        public static IApplicationBuilder UseRealTimeData(this IApplicationBuilder app)
        {
            ISubscriptionPayloadProcessorManager processorManager = app.ApplicationServices.GetRequiredService<ISubscriptionPayloadProcessorManager>();
            // Loads payload processors from the assembly that holds
            // RevokeActiveSessionSubscriptionPayloadProcessor. This loading happens before the
            // library's UseRealTimeData call.
            processorManager.LoadFrom(typeof(RevokeActiveSessionSubscriptionPayloadProcessor).Assembly);
            return global::VALNOTEC.BELROTIX.RealTimeData.Configuration.RealTimeDataConfiguration.UseRealTimeData(app, "/events", app.ApplicationServices);
        }
    }
}
