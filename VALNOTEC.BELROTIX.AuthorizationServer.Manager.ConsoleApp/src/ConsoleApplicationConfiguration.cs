/*
 * Registers the services that a run needs. Logging and the command descriptor manager are
 * singletons, while the command invoker and the command factory are transient. Configure performs
 * no extra setup and returns the provider unchanged.
 */
using System;
using Microsoft.Extensions.DependencyInjection;

using VALNOTEC.BELROTIX.Logging;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp
{
    public static class ConsoleApplicationConfiguration
    {
        public static IServiceCollection AddServices(this IServiceCollection services)
        {
            services.AddBelrotixLogging();

            services.AddConfigurationServices();

            services.AddSingleton<ICommandDescriptorManager, CommandDescriptorManager>();

            return services;
        }

        public static IServiceCollection AddConfigurationServices(this IServiceCollection services)
        {
            // Because this is transient, each call to ConsoleCommand.Run gets a new
            // CommandInvoker.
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
