/*
 * Returns a report's CachedReportInfo for a hook context, using the viewer's report cache first.
 * On a cache hit it updates the stored timestamp. On a miss it loads the report through the URL
 * resolvers or from report storage, throws ReportNotFoundException if none is found, and caches
 * the result under reportId. The cache and storage come from the context's services in GetReport,
 * but from the document viewer container in the other methods.
 */
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web;
using DevExpress.XtraReports.Web.Native.ClientControls;
using DevExpress.XtraReports.Web.Extensions.Native;
using DevExpress.XtraReports.Web.WebDocumentViewer;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services;
using VALNOTEC.BELROTIX.Reports.Storage;
using VALNOTEC.BELROTIX.Reports.Web.Hooks;
using Microsoft.Extensions.DependencyInjection;
using System.Net;
using System.Runtime.ConstrainedExecution;

namespace VALNOTEC.BELROTIX.Reports.Web
{
    public class ReportProviderService
    {
        public ReportProviderService()
        {
        }

        public CachedReportInfo GetReport(ReportWebHookContext context, string reportId, string reportUrl)
        {
            CachedReportInfo result;
            var store = context.GetService<IReportStorage>();
            var reportCache = context.GetService<IReportCacheService>();
            if (reportCache.TryGetValue(reportId, out result))
            {
                // A cache hit still updates the stored report's timestamp, and no other work is
                // done.
                store.UpdateTimeStamp(reportId);
            }
            else
            {

                var raw = TryToGetStoredReport(store, reportId, reportUrl);
                if (raw == null || raw.Report == null)
                {
                    throw new ReportNotFoundException(reportId, reportUrl);
                }

                var metadata = new ReportMetadata
                {
                    ReportUrl = reportId
                };

                result = new CachedReportInfo(raw.Report, metadata, raw.CachedReportSource);
                // The update function returns the new value, so any entry already cached under
                // reportId is replaced.
                reportCache.AddOrUpdate(reportId, result, (_rId1, _rId2) => result);
            }
            return result;
        }

        public void AddOrUpdate(string reportId, CachedReportInfo reportInfo)
        {
            var reportCache = DefaultWebDocumentViewerContainer.Current.GetService<IReportCacheService>();
            reportCache.AddOrUpdate(reportId, reportInfo, (_rId1, _rId2) => reportInfo);
        }

        ReportInfo TryToGetStoredReport(IReportStorage reportStorage, string id, string reportUrl)
        {
            // A non-empty reportUrl always takes the resolver path. Storage is used only when
            // reportUrl is null or empty.
            if (!string.IsNullOrEmpty(reportUrl))
            {
                var cachedReportSourceResolver = DefaultWebDocumentViewerContainer.Current.GetService<ICachedReportSourceWebResolver>();
                var reportResolver = DefaultWebDocumentViewerContainer.Current.GetService<IWebDocumentViewerReportResolver>();
                // The HTML-decoded URL is used for the cached-source lookup and the metadata, but
                // Resolve gets the raw reportUrl.
                var decodedUrl = WebUtility.HtmlDecode(reportUrl);
                var report = default(XtraReport);

                if (cachedReportSourceResolver.TryGetCachedReportSourceWeb(decodedUrl, out var cachedReportSource))
                {
                    // A cached source without a report leaves report as null, and GetReport then
                    // throws ReportNotFoundException.
                    report = cachedReportSource?.Report;
                }
                else
                {
                    report = reportResolver.Resolve(reportUrl);
                }

                return new ReportInfo(report, new ReportMetadata { ReportUrl = decodedUrl }, cachedReportSource);
            }

            var reportInfo = reportStorage.Get(id);
            if (reportInfo != null && reportInfo.Report != null)
            {
                return reportInfo;
            }
            return null;
        }
    }
}
