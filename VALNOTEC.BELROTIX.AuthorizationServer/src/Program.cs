/*
 * Entry point that builds and runs the generic host with web host defaults. Settings from
 * hosting.json are loaded first and applied to the web host through UseConfiguration. The custom
 * logging extension and the Startup class are then registered.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using VALNOTEC.BELROTIX.Logging;

namespace VALNOTEC.BELROTIX.AuthorizationServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            var builder = new ConfigurationBuilder();
            // AddJsonFile with only a path makes the file required, so startup fails when
            // hosting.json is missing.
            builder.AddJsonFile("hosting.json");
            var config = builder.Build();

            return Host.CreateDefaultBuilder(args).ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder
                    .UseConfiguration(config)
                    .UseBelrotixLogging()
                    .UseStartup<Startup>();
            });
        }

    }
}
