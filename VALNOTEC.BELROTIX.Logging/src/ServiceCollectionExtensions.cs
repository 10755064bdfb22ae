/*
 * Registers logging on a service collection. It builds a Serilog logger from configuration,
 * assigns it to the static Log.Logger, and registers a Serilog-backed ILoggerFactory.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog;
using Serilog.Extensions.Logging;

namespace VALNOTEC.BELROTIX.Logging
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddBelrotixLogging(this IServiceCollection services)
        {
            // Missing appsettings.json makes Build throw. Prefixed environment variables override
            // the file with the prefix stripped, so ASPNETCORE_ENVIRONMENT supplies the
            // "environment" key.
            var configuration = new ConfigurationBuilder()
                .AddJsonFile("appsettings.json", false)
                .AddEnvironmentVariables("ASPNETCORE_")
                .Build();

            return AddBelrotixLogging(services, configuration);
        }

        public static IServiceCollection AddBelrotixLogging(
            this IServiceCollection services,
            IConfiguration configuration)
        {
            Log.Logger = new LoggerConfiguration()
                .ConfigureBelrotixLogging(configuration, configuration.IsDevelopment())
                .CreateLogger();

            // With no logger given, the factory writes through the static Log.Logger assigned
            // above. dispose: true lets it dispose that logger along with the factory.
            services.AddSingleton<ILoggerFactory>(s => new SerilogLoggerFactory(dispose: true));

            return services;
        }
    }
}
