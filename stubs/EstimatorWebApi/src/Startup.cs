// Stands in for the startup of the Estimator Web API (EstimatorFLEX), which is not in the repository: the Estimator
// persistence (Data:DefaultConnection) and domain, the report routes, and the bearer token every route requires.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using VALNOTEC.BELROTIX.Estimator.Domain.Configuration;
using VALNOTEC.BELROTIX.Estimator.Persistence.Configuration;

namespace VALNOTEC.BELROTIX.Estimator.WebApi
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddPersistence(Configuration);
            services.AddDomain();
            services.AddTransient<ReportDataService>();
            services.AddControllers();
        }

        public void Configure(IApplicationBuilder app)
        {
            // The token itself is checked by the authorization server; a request without one is refused.
            app.Use(async (context, next) =>
            {
                string authorization = context.Request.Headers["Authorization"];
                if (authorization == null || !authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ||
                    authorization.Substring("Bearer ".Length).Trim().Length == 0)
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }

                await next();
            });
            app.UseRouting();
            app.UseEndpoints(endpoints => endpoints.MapControllers());
        }
    }
}
