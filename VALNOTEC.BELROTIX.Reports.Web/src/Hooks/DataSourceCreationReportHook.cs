/*
 * Two hooks that prepare report data for the report clients. On "startBuild" the report is loaded
 * and the model named after its object data source is fetched. Request parameters become a data
 * context, and the runtime data source built from it is filtered and cached. On
 * "initializePreview" the designer preview is initialized, the loaded report is merged with the
 * resolver's components and configured from its model, and the preview goes back as a JSON result
 * on the context.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.ReportDesigner.DataContracts;
using DevExpress.XtraReports.Web.ReportDesigner.Native.Services;
using DevExpress.XtraReports.Web.WebDocumentViewer;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.DataContracts;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Parameters;
using VALNOTEC.BELROTIX.Reports.Web.Processing;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{    

    /// <summary>
    /// Picked up by the store scan under WebDocumentViewer/"startBuild"; the typed base
    /// deserializes the request JSON into StartBuildRequest first.
    /// </summary>
    [ReportWebHookInfo(ReportWebHookType.WebDocumentViewer, "startBuild")]
    public class DataSourceCreationReportHook : ReportWebHookBase<StartBuildRequest>
    {
        public DataSourceCreationReportHook(ReportWebHookKey key) : base(key)
        {
        }

        protected override async Task ProcessCore(ReportWebHookContext context, StartBuildRequest request)
        {
            var reportProviderService = new ReportProviderService();
            var cachedReportInfo = reportProviderService.GetReport(context, request.ReportId, request.ReportUrl);
            var report = cachedReportInfo.Report;

            // Null when the report's data source is not an ObjectDataSource; the name is used both
            // as the model key and in the cache key.
            var dsName = (report.DataSource as ObjectDataSource)?.Name;
            var reportModelStore = context.GetService<IReportModelStore>();

            var dataContextCreator = context.GetService<IDataContextCreator>();
            var runtimeDataSourceService = context.GetService<IReportRuntimeDataSourceService>();
            var dataSourceCache = context.GetService<IReportRuntimeDataSourceCache>();
            var filterService = context.GetService<IReportDataFilteringService>();
            var keyGenerator = context.GetService<IReportRuntimeDataSourceCacheKeyGenerator>();
            var model = reportModelStore.Get(dsName);
            
            var parameters = request.Parameters ?? new Dictionary<string, object>();
            var settings = new Dictionary<string, string>();
            // Only model parameters flagged IsSetting and present in the request become settings,
            // stored as strings: request {Region: 5, Top: 10} with only Region a setting gives
            // settings {Region: "5"}; a null value stays null.
            foreach (ReportParameterDefinition p in model.GetParameters()) {
                if ( p.IsSetting && parameters.TryGetValue(p.Name, out var rawValue)) {
                    settings[p.Name] = rawValue?.ToString();
                }
            }

            // The data context feeds both data source creation and filtering, and filtering runs
            // on the created source before it is cached.
            var dataContext = dataContextCreator.Create(model, parameters, settings);
            var dataSource = await runtimeDataSourceService.CreateDataSource(model, dataContext);
            filterService.FilterDataSource(report, dataSource, dataContext);
            // The cache entry is keyed by report name plus data source name, so each report/data
            // source pair has its own slot.
            var key = keyGenerator.GenerateKey(report.Name, dsName);
            dataSourceCache.Store(key, dataSource);
            // Success has an empty body and Handled is not called, so no result is placed in the
            // context parameters.
            context.Success();
        }
    }
    
    /// <summary>
    /// Registered under ReportDesigner/"initializePreview"; untyped, so it reads the raw serialized
    /// request itself.
    /// </summary>
    [ReportWebHookInfo(ReportWebHookType.ReportDesigner, "initializePreview")]
    public class ParameterLookupDataSourceCreationReportHook : ReportWebHookBase
    {
        public ParameterLookupDataSourceCreationReportHook(ReportWebHookKey key) : base(key)
        {
        }

        protected override async Task ProcessCore(ReportWebHookContext context)
        {
            var reportDesignerService = context.GetService<IPreviewReportLayoutService>();
            var logger = context.GetService<WebDocumentViewerOperationLogger>();
            
            var activeWebDocumentViewerReportResolver = context.GetService<IWebDocumentViewerReportResolver>();

            var reportToPreview = reportDesignerService.InitializePreview(context.SerializedRequest);
            logger.ReportOpening(reportToPreview.ReportId, reportToPreview.DocumentId, null);
            logger.ReportOpening(reportToPreview.ReportId, null, reportToPreview.DocumentId, null);

            var reportProviderService = new ReportProviderService();
            var reportInfo = reportProviderService.GetReport(context, reportToPreview.ReportId, reportToPreview.ReportUrl);

            var report = reportInfo.Report;
            // The report is resolved again by its display name, and the resolver's stored
            // components are appended to the loaded report's component storage.
            var resolvedReport = activeWebDocumentViewerReportResolver.Resolve(reportInfo.Report.DisplayName);

            for (var i = 0; i < resolvedReport.ComponentStorage.Count; i++)
            {
                var component = resolvedReport.ComponentStorage[i];
                report.ComponentStorage.Add(component);
            }

            var runtimeDataSourceService = context.GetService<IReportRuntimeDataSourceService>();
            var reportModelStore = context.GetService<IReportModelStore>();
            var dataSourceBuilder = context.GetService<IReportParametersConfiguration>();
            
            // Only reports that name a model get parameters configured, with no settings passed.
            if (report is IReportModelNameProvider nameProvider) {
                var modelName = nameProvider.ModelName;
                var model = reportModelStore.Get(modelName);
                await dataSourceBuilder.Configure(report, model, null);
            }

            // Parameter info is built only when the preview service left it empty, and after model
            // configuration so it reflects the configured parameters.
            if (reportToPreview.ParametersInfo == null)
            {
                reportToPreview.ParametersInfo = DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services.ReportManagementServiceLogic.GetParametersInfo(report, reportInfo.CachedReportSource);
            }

            var actionResult =
                new DevExpress.XtraReports.Web.Native.ClientControls.JsonHttpActionResult<ReportToPreview>(
                    new DevExpress.XtraReports.Web.Native.ClientControls.DataContracts.JsonResultWrapper<ReportToPreview>
                    {
                        Result = reportToPreview, Success = true
                    }, System.Net.HttpStatusCode.OK);

            // Handled overwrites existing context parameter values with "true" and then stores
            // this result under "result".
            context.Handled(actionResult);
        }
    }
}
