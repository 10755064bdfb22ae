/*
 * Registers the web reporting layer on top of the core report services. This covers the hook
 * service and hook store, a runtime data source cache key generator, a scoped report management
 * service with a factory delegate, a viewer exception handler and a document builder. It then
 * resolves the report store, installs it process-wide as the report storage extension, and lets
 * the caller add reports to that same store instance.
 */
using VALNOTEC.BELROTIX.Reports.Configuration;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Processing;
using VALNOTEC.BELROTIX.Reports.Storage;
using VALNOTEC.BELROTIX.Reports.Web.Hooks;
using VALNOTEC.BELROTIX.Reports.Web.Processing;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.WebDocumentViewer;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace VALNOTEC.BELROTIX.Reports.Web.Configuration
{
    public static class ReportsConfiguration
    {
        public static IServiceCollection AddWebReports(this IServiceCollection services,
            System.Action<IReportStore> addReports = null)
        {
            VALNOTEC.BELROTIX.Reports.Configuration.ReportsConfiguration.AddReports(services);

            services.AddTransient<IReportWebHookService, DefaulReportWebHookService>();
            services.AddSingleton<IReportWebHookStore, DefaultReportWebHookStore>();
            services.AddTransient<IReportRuntimeDataSourceCacheKeyGenerator, ReportRuntimeDataSourceCacheKeyGenerator>();

            services.AddScoped<IReportManagementService, CustomReportManagementService>();
            // The delegate resolves from the provider that created it, so each call returns that
            // scope's management service.
            services.AddScoped<System.Func<IReportManagementService>>(p =>
            {
                return () => p.GetService<IReportManagementService>();
            });

            services.AddSingleton<IWebDocumentViewerExceptionHandler, CustomWebDocumentViewerExceptionHandler>();
            
            services.AddScoped<IDocumentBuilder, CustomDocumentBuilder>();

            // Building a provider here creates a separate container from the registrations made so
            // far; the store taken from it is the one wrapped globally and passed to addReports.
            var serviceProvider = services.BuildServiceProvider();
            var reportModelStorage = serviceProvider.GetRequiredService<IReportStore>();
            
            ReportStorageWebExtension.RegisterExtensionGlobal(new ReportStorage(reportModelStorage));

            if (addReports != null) {
                addReports(reportModelStorage);
            }
            
            return services;
        }
    }
    
    
}
