/*
 * Registers the real-time data services on a dependency injection container. It binds
 * RealTimeDataOptions and TokenValidationOptions from the "RealTimeData" and "Security"
 * configuration sections. Socket management, the WebSocket handler and the incoming handler
 * manager are singletons, while parsing, invoking, payload creation, token validation,
 * serialization and sending are transient. It returns the same collection so calls can be chained.
 */
using VALNOTEC.BELROTIX.RealTimeData.Incoming;
using VALNOTEC.BELROTIX.RealTimeData.Incoming.Services;
using VALNOTEC.BELROTIX.RealTimeData.Outgoing.Services;
using VALNOTEC.BELROTIX.RealTimeData.Services;
using VALNOTEC.BELROTIX.RealTimeData.Sockets;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace VALNOTEC.BELROTIX.RealTimeData.Configuration
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddRealTimeDataCore(this IServiceCollection services, IConfiguration configuration)
        {
            services.Configure<RealTimeDataOptions>(configuration.GetSection("RealTimeData"));

            // Singletons, so every resolution shares one SocketManager and one WebSocketHandler
            // for the container's lifetime.
            services.AddSingleton<SocketManager>();
            services.AddSingleton<WebSocketHandler>();

            services.AddTransient<ISerializationService, DefaultSerializationService>();

            services.Configure<TokenValidationOptions>(configuration.GetSection("Security"));
            services.AddTransient<ITokenValidationService, TokenValidationService>();

            // Singleton, so handlers added through AddHandler or LoadFrom stay in one shared
            // instance across later resolutions.
            services.AddSingleton<IIncomingDataHandlerManager, DefaultIncomingDataHandlerManager>();
            services.AddTransient<IIncomingDataHandlerInvoker, DefaultIncomingDataHandlerInvoker>();
            services.AddTransient<IIncomingDataHandlerFactory, DefaultIncomingDataHandlerFactory>();
            services.AddTransient<IIncomingDataPayloadFactory, DefaultIncomingDataPayloadFactory>();
            services.AddTransient<IIncomingDataParser, DefaultIncomingDataParser>();

            services.AddTransient<ISocketMessageService, DefaultSocketMessageService>();
            services.AddTransient<IBroadcastService, DefaultBroadCastService>();

            return services;
        }
    }
}
