/*
 * Registers the report services and seeds the report store with built-in layouts. The estimator
 * report configuration receives AddCannedReports as a callback, which serializes each predefined
 * report class to XML layout bytes and adds them to the store under that report's display name.
 * The session and access-token providers are also registered here; the session provider is scoped,
 * so one instance serves each request.
 */
using System.IO;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using DevExpress.XtraReports.UI;

using VALNOTEC.BELROTIX.Reports.Storage;
using VALNOTEC.BELROTIX.Estimator.Reports.Configuration;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.WebApi;
using VALNOTEC.BELROTIX.Estimator.Reports.Definitions;


namespace VALNOTEC.BELROTIX.Estimator.Reports.Server.Configuration
{
    public static class ReportsConfiguration
    {
        public static IServiceCollection ConfigureReports(this IServiceCollection services, IConfiguration configuration)
        {
            services.AddHttpContextAccessor();
            // AddCannedReports is passed here, not called; ConfigureEstimatorReports decides when
            // it runs against the store.
            services.ConfigureEstimatorReports(configuration, AddCannedReports);
            services.AddScoped<VALNOTEC.BELROTIX.Reports.Web.Processing.ISessionProvider, VALNOTEC.BELROTIX.Reports.Web.Processing.SessionProvider>();
            services.AddTransient<IAccessTokenProvider, AccessTokenProvider>();

            return services;
        }

        private static void AddCannedReports(IReportStore store)
        {
            AddCannedReport(store, new BidCostWorksheet());
            AddCannedReport(store, new EstimateText());
            AddCannedReport(store, new TravelDetail());
        }
        /// <summary>
        /// Each report instance is only read for its layout and name; the store receives the
        /// resulting details, not the report object.
        /// </summary>
        private static void AddCannedReport(IReportStore store, XtraReport report)
        {
            var details = GetReportDetails(report);
            store.Add(details);
        }
        private static ReportDetails GetReportDetails(XtraReport report)
        {
            var layoutBytes = new byte[0];
            using (var stream = new MemoryStream())
            {
                // The layout is written as XML into a memory stream, and ToArray copies the bytes
                // out before the stream is disposed; if the save throws, nothing is added to the
                // store.
                report.SaveLayoutToXml(stream);
                layoutBytes = stream.ToArray();
            }
            var details = new ReportDetails
            {
                DisplayName = report.DisplayName,
                Layout = layoutBytes
            };
            return details;
        }
    }
}
