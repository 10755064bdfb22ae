/*
 * Handles the viewer's "openReport" action by splitting the serialized request into a report
 * identifier and query-style settings. It then builds the preview either from a cached report
 * source, or from a freshly resolved report whose parameters are configured from its model with
 * those settings. The preview comes from the library's management logic using services resolved
 * from the context, and is returned as a successful JSON result via Handled.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Parameters;
using DevExpress.Utils;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.Native.ClientControls;
using DevExpress.XtraReports.Web.ReportDesigner.Native.DataContracts;
using DevExpress.XtraReports.Web.WebDocumentViewer;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.DataContracts;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services;
using DevExpress.DataAccess.Web;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    /// <summary>
    /// Registered under WebDocumentViewer/"openReport"; it reads the raw serialized request rather
    /// than a typed contract.
    /// </summary>
    [ReportWebHookInfo(ReportWebHookType.WebDocumentViewer, "openReport")]
    public class PreviewLoadReportParametersReportHook : ReportWebHookBase
    {
        public PreviewLoadReportParametersReportHook(ReportWebHookKey key) : base(key)
        {
        }

        protected override async Task ProcessCore(ReportWebHookContext context)
        {
            var reportManagementService = context.GetService<IReportManagementService>();
            var cachedReportSourceWebResolver = context.GetService<ICachedReportSourceWebResolver>();
            var documentManagementService = context.GetService<IDocumentManagementService>();
            var connectionProviderFactory = context.GetService<IConnectionProviderFactory>();
            var viewerOperationLogger = context.GetService<WebDocumentViewerOperationLogger>();
            var jsonDataConnectionProviderFactory = context.GetService<IJsonDataConnectionProviderFactory>();
            var dbSchemaProviderExFactory = context.GetService<IDBSchemaProviderExFactory>();
            var reportStorageWebExtension = context.GetService<ReportStorageWebExtension>();

            var parser = new RequestParser();

            // For "Sales?top=10&region=EU" the report entity is "Sales" and the settings are {top:
            // "10", region: "EU"}.
            var reportEntity = parser.GetReportName(context.SerializedRequest);
            var contextSettings = parser.GetContextSettings(context.SerializedRequest);

            ReportToPreview preview;
            // A cached report source is previewed as is; its query settings are parsed but not
            // used, and model parameters are not configured.
            if (cachedReportSourceWebResolver.TryGetCachedReportSourceWeb(reportEntity, out var cachedReportSource))
            {
                Guard.ArgumentNotNull(cachedReportSource, nameof(cachedReportSource));
                var exportOptions = cachedReportSource.Report?.ExportOptions;
                preview = ReportManagementServiceLogic.GetCachedReportSourceToPreview(
                    new WebDocumentViewerCachedReportSourceIdentity(reportEntity, cachedReportSource), 
                    exportOptions, documentManagementService, reportManagementService, connectionProviderFactory,
                    jsonDataConnectionProviderFactory, viewerOperationLogger, dbSchemaProviderExFactory,reportStorageWebExtension );
            }
            else
            {
                var reportResolver = context.GetService<IWebDocumentViewerReportResolver>();
                var modelStore = context.GetService<IReportModelStore>();
                var parameterConfiguration = context.GetService<IReportParametersConfiguration>();
                
                var report = reportResolver.Resolve(reportEntity);

                // A null report fails the type test, so configuration is skipped and the guard
                // below throws.
                if (report is IReportModelNameProvider nameProvider) {
                    var modelName = nameProvider.ModelName;
                    var model = modelStore.Get(modelName);
                    // Configuration finishes before the preview is built, so the preview sees the
                    // configured parameters.
                    await parameterConfiguration.Configure(report, model, contextSettings);
                }

                Guard.ArgumentNotNull(report, nameof(report));
                var exportOptions = report.ExportOptions;
                // Both branches hand the same services to the library logic; only the identity
                // type and the source of the export options differ.
                preview = ReportManagementServiceLogic.GetReportToPreview(new WebDocumentViewerReportIdentity(reportEntity, report),
                    exportOptions, documentManagementService, reportManagementService, connectionProviderFactory,
                    jsonDataConnectionProviderFactory, viewerOperationLogger, dbSchemaProviderExFactory, reportStorageWebExtension);
            }

            var actionResult = new JsonHttpActionResult<ReportToPreview>(
                new DevExpress.XtraReports.Web.Native.ClientControls.DataContracts.JsonResultWrapper<ReportToPreview>
                {
                    Result = preview, Success = true
                }, System.Net.HttpStatusCode.OK);

            // The preview travels back to the caller through the context's "result" parameter.
            context.Handled(actionResult);
        }
    }
}
