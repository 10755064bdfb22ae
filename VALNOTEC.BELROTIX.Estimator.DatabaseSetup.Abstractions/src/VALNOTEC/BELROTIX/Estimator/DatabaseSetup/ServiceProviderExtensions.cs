/*
 * Creates a logger categorised by T from the registered ILoggerFactory. GetRequiredService throws
 * when no such factory is registered.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;


namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup
{
    public static class ServiceProviderExtensions
    {
        public static ILogger CreateLogger<T>(this IServiceProvider serviceProvider)
        {
            var loggerFactory = serviceProvider.GetRequiredService<ILoggerFactory>();
            return loggerFactory.CreateLogger<T>();
        }
    }
}
