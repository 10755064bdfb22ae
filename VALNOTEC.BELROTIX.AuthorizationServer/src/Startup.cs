using System.Linq;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using VALNOTEC.BELROTIX.AuthorizationServer.Account.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.Authorization;
using VALNOTEC.BELROTIX.AuthorizationServer.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.Events.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.Grants.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.Licensing;
using VALNOTEC.BELROTIX.AuthorizationServer.RealTimeData.Configuration;
using VALNOTEC.BELROTIX.AuthorizationServer.Services;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Model;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core.Services;
using VALNOTEC.BELROTIX.Estimator.Persistence.Configuration;
using WindowsAuthentication;

namespace VALNOTEC.BELROTIX.AuthorizationServer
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
            services.AddHttpContextAccessor();
            services.AddPersistence(Configuration);

            AuthorizationServer.Configuration.ConfigurationExtensions.AddIdentityServer(services, Configuration);
            services.ConfigureIIS();
            // The "Windows" scheme that IIS gives the application (a stand-in outside IIS).
            services.AddAuthentication().AddWindowsAuthentication(Account.AccountOptions.WindowsAuthenticationSchemeName, Account.AccountOptions.WindowsAuthenticationSchemeName);
            services.AddAccount();
            services.AddGrants();
            services.AddEvents();
            services.AddRealTimeData(Configuration);
            services.AddUnathorizePageForIIS();

            services.AddTransient<IEstimatorPersistedGrantStore, PersistedGrantStore>();
            services.AddTransient<IRemoveExpiredGrantsService, RemoveExpiredGrantsService>();
            services.AddTransient<IUserService, UserService>();
            services.AddTransient<ISessionService, SessionService>();
            services.AddTransient<ITokenHandlerService, TokenHandlerService>();
            services.AddTransient<ISecurityTokenCreationService, SecurityTokenService>();
            services.AddTransient<ISecurityTokenValidationService, SecurityTokenService>();
            services.AddTransient<IUserAccessControlService, UserAccessControlService>();
            services.AddTransient<IUserLicenseService, UserLicenseService>();
            services.AddTransient<HostingInfoService>();
            services.AddSingleton<IConfigureOptions<CookieAuthenticationOptions>, ConfigureCookieOptions>();

            // Licensing of the server (its registration and activation) and the licence client.
            services.AddTransient<ILicensingRepository, LicensingRepository>();
            services.AddTransient<ILicensingService, LicensingService>();
            services.AddTransient<IActivateOnLineService, ActivateOnLineService>();
            services.AddTransient<IActivateByCodeService, ActivateByCodeService>();
            services.AddTransient<ISyncOnLineService, SyncOnLineService>();
            services.AddTransient<ISyncByCodeService, SyncByCodeService>();
            services.AddTransient<IDeactivateOnLineService, DeactivateOnLineService>();
            services.AddTransient<IDeactivateByCodeService, DeactivateByCodeService>();
            services.AddTransient<IChallengeKeyService, ChallengeKeyService>();
            services.AddTransient<IRegisterLicenseService, RegisterLicenseService>();
            services.AddTransient<IActivateLicenseOnLineService, ActivateLicenseOnLineService>();
            services.AddTransient<IActivateLicenseByCodeService, ActivateLicenseByCodeService>();
            services.AddTransient<IValidateLicenseOnLineService, ValidateLicenseOnLineService>();
            services.AddTransient<IValidateLicenseByCodeService, ValidateLicenseByCodeService>();
            services.AddTransient<IDeactivateLicenseOnLineService, DeactivateLicenseOnLineService>();
            services.AddTransient<IDeactivateLicenseByCodeService, DeactivateLicenseByCodeService>();
            services.AddTransient<ICreateChallengeKeyService, CreateChallengeKeyService>();
            // The challenge key is kept between the request that creates it and the one that
            // activates by code.
            services.AddSingleton<ProPricerActivationCode>();

            var allowOrigins = Configuration.GetSection("Host:Cors:AllowOrigin").GetChildren().Select(v => v.Value).ToArray();
            services.AddCors(options => options.AddDefaultPolicy(policy =>
                policy.WithOrigins(allowOrigins).AllowAnyHeader().AllowAnyMethod().AllowCredentials()));

            services.AddControllersWithViews();
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            app.ConfigureForwardedHeaders();

            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler("/Home/Error");
            }

            app.UseStaticFiles();
            app.UseRouting();
            app.UseCors();
            app.UseIdentityServer();
            app.UseAuthorization();
            app.UseRealTimeData();
            app.UseEndpoints(endpoints => endpoints.MapDefaultControllerRoute());
        }
    }
}
