/*
 * Sets up the shared Serilog logger. Settings come from the given configuration, and a Debug sink
 * with a short fixed template is added only when asked. A helper reports whether the configured
 * environment is Development.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Serilog;
using Serilog.Events;

namespace VALNOTEC.BELROTIX.Logging
{
    public static class Configuration
    {
        public static LoggerConfiguration ConfigureBelrotixLogging(
            this LoggerConfiguration loggerConfiguration,
            IConfiguration configuration,
            bool addDebug = true)
        {
            loggerConfiguration.ReadFrom
                .Configuration(configuration);

            // The Debug sink is added on top of any sinks that the configuration already defines.
            if (addDebug)
            {
                loggerConfiguration.WriteTo
                    .Debug(outputTemplate: "[{Timestamp:HH:mm:ss} {Level:u3}] {Message:lj}{NewLine}{Exception}");
            }

            return loggerConfiguration;
        }

        public static bool IsDevelopment(this IConfiguration configuration)
        {
            // Case is ignored, so "development" also matches. A missing "environment" key yields
            // null, which returns false.
            return string.Equals(
                configuration["environment"],
                EnvironmentName.Development,
                StringComparison.OrdinalIgnoreCase);
        }
    }
}
