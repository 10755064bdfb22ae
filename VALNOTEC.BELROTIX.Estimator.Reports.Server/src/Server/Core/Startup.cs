/*
 * Host startup. ConfigureServices registers MVC, the report designer controls, the report and
 * authorization services, an in-memory session store and a CORS policy built from configuration.
 * Configure then arranges the request pipeline: CORS comes before static files, the report
 * controls, routing, session and the conventional controller route.
 */
using System.Linq;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using DevExpress.AspNetCore;

using VALNOTEC.BELROTIX.Estimator.Reports.Authorization;
using VALNOTEC.BELROTIX.Estimator.Reports.Server.Configuration;


namespace VALNOTEC.BELROTIX.Estimator.Reports.Server.Core
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddDevExpressControls();
            services.AddMvcCore();
            services.AddOptions();

            services.ConfigureReports(Configuration);
            services.ConfigureAuthorization(Configuration);

            // Session state needs a distributed cache; the in-memory one keeps sessions inside
            // this process only.
            services.AddDistributedMemoryCache();

            services.AddSession(options => {
                // Sessions idle for one minute expire; the cookie is HTTP-only and is marked
                // essential, so consent checks do not suppress it.
                options.IdleTimeout = System.TimeSpan.FromMinutes(1);
                options.Cookie.HttpOnly = true;
                options.Cookie.IsEssential = true;
            });

            // Origins come from the children of Host:Cors:AllowOrigin, so two child entries become
            // a two-element array. An absent section gives an empty array, and then no
            // cross-origin request matches.
            var allowOrigins = Configuration.GetSection("Host:Cors:AllowOrigin").GetChildren().Select(v => v.Value).ToArray();

            services.AddCors(options =>
            {
                // Listing explicit origins keeps this policy compatible with AllowCredentials,
                // which the CORS middleware does not accept together with any-origin.
                options.AddPolicy("AllowAll", p => 
                    p.WithOrigins(allowOrigins)
                    .AllowAnyMethod()
                    .AllowAnyHeader()
                    .AllowCredentials()
                 );
            });
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler("/Home/Error");
                app.UseHsts();
            }
            // CORS runs first, so static file and report control responses also carry the policy's
            // headers.
            app.UseCors("AllowAll");
            app.UseStaticFiles();
            app.UseDevExpressControls();
            app.UseRouting();
            // Session sits after routing and before endpoints, so controller actions can read
            // session state.
            app.UseSession();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllerRoute(
                            name: "default",
                            pattern: "{controller=Home}/{action=Index}/{id?}");
            });
        }
    }
}
