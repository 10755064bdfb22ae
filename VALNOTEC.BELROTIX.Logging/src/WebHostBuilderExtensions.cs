/*
 * Hooks the shared Serilog setup into web host building. The Debug sink is added only for the
 * Development environment.
 */
using Microsoft.AspNetCore.Hosting;
using Serilog;
using Serilog.AspNetCore;

namespace VALNOTEC.BELROTIX.Logging
{
    public static class WebHostBuilderExtensions
    {
        public static IWebHostBuilder UseBelrotixLogging(this IWebHostBuilder hostBuilder)
        {
            // The false arguments let the static Log.Logger be replaced and skip forwarding to
            // other providers.
            return hostBuilder.UseSerilog((hostingContext, loggerConfiguration) =>
            {
                var isDevelopment= hostingContext.Configuration.IsDevelopment();
                loggerConfiguration.ConfigureBelrotixLogging(hostingContext.Configuration, isDevelopment);
            }, false, false);
        }
    }
}
