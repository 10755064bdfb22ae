/*
 * Hands the assembly that holds Subscribe to the incoming data handler manager and returns the
 * builder for chaining; the manager must already be registered, or GetRequiredService throws.
 */
using VALNOTEC.BELROTIX.RealTimeData.Incoming;
using VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Handlers;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace VALNOTEC.BELROTIX.RealTimeData.SourceSubscription.Configuration
{
    public static class ApplicationBuilderExtensions
    {
        public static IApplicationBuilder ConfigureSourceSubscription(this IApplicationBuilder app, IServiceProvider serviceProvider)
        {
            IIncomingDataHandlerManager handlerManager = serviceProvider.GetRequiredService<IIncomingDataHandlerManager>();
            handlerManager.LoadFrom(typeof(Subscribe).Assembly);
            return app;
        }
    }
}
