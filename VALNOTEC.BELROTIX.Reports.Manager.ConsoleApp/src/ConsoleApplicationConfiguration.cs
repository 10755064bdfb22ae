/*
 * Registers the services the console tool resolves: logging, the command invoker, the command
 * factory and the descriptor manager.
 */
using Microsoft.Extensions.DependencyInjection;

using VALNOTEC.BELROTIX.Logging;

using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using System;

namespace VALNOTEC.BELROTIX.Reports.Manager.ConsoleApp
{
    public static class ConsoleApplicationConfiguration
    {
        public static IServiceCollection AddServices(this IServiceCollection services)
        {
            services.AddBelrotixLogging();         
            services.AddConfigurationServices();
            // As a singleton, the descriptor manager runs reflection-based discovery once per
            // provider.
            services.AddSingleton<ICommandDescriptorManager, CommandDescriptorManager>();

            return services;
        }

        public static IServiceCollection AddConfigurationServices(this IServiceCollection services)
        {
            // These are transient, so each resolve returns a new instance.
            services.AddTransient<CommandInvoker>();
            services.AddTransient<ICommandFactory, CommandFactory>();

            return services;
        }

        /// <summary>
        /// Returns the provider unchanged after building.
        /// </summary>
        public static IServiceProvider Configure(this IServiceProvider serviceProvider)
        {
            return serviceProvider;
        }
    }
}
