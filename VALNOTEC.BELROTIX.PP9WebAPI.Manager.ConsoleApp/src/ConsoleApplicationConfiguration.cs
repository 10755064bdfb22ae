/*
 * Registers the tool's services: logging, a transient CommandInvoker and CommandFactory, and a
 * singleton CommandDescriptorManager, so the descriptor assembly scan runs once per service
 * provider. AddConfigurationServices can be called on its own to add just the command pieces, and
 * Configure returns the provider unchanged.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.Logging;
using Microsoft.Extensions.DependencyInjection;
using System;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    public static class ConsoleApplicationConfiguration
    {
        public static IServiceCollection AddServices(this IServiceCollection services)
        {
            services.AddBelrotixLogging();
            AddConfigurationServices(services);
            services.AddSingleton<ICommandDescriptorManager, CommandDescriptorManager>();
            return services;
        }

        public static IServiceCollection AddConfigurationServices(this IServiceCollection services)
        {
            services.AddTransient<CommandInvoker>();
            services.AddTransient<ICommandFactory, CommandFactory>();
            return services;
        }

        public static IServiceProvider Configure(this IServiceProvider serviceProvider)
        {
            return serviceProvider;
        }
    }
}
