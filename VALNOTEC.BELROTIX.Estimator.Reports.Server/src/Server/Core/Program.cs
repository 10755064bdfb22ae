/*
 * Starts the reports web host: CreateHostBuilder loads hosting.json, then Main builds and runs a
 * default host with that configuration, the logging setup and Startup applied.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using VALNOTEC.BELROTIX.Logging;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Server.Core
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args)
                .Build()
                .Run();
        }
        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            // hosting.json is required, so a missing file throws here before any host is built; it
            // is read once and never reloaded.
            var config = new ConfigurationBuilder()
                .AddJsonFile("hosting.json", optional: false, reloadOnChange: false)
                .Build();

            return Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseConfiguration(config);
                    webBuilder.UseBelrotixLogging();
                    webBuilder.UseStartup<Startup>();
                });
        }
    }
}
