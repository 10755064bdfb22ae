/*
 * Serves the designer's "getData" request for a stored report URL. The layout bytes are loaded
 * from report storage, deserialized, given their model parameters when the report names a model,
 * and serialized to layout JSON. The data sources referenced by the layout are collected and
 * converted to client contracts, and all three pieces go back as an OpenSubreportResponse in a
 * JSON result set on the context. The request fails with an exception when the storage service is
 * unregistered or the URL is invalid.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Parameters;
using DevExpress.XtraPrinting.WebClientUIControl.DataContracts;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.Native.ClientControls;
using DevExpress.XtraReports.Web.ReportDesigner.DataContracts;
using DevExpress.XtraReports.Web.ReportDesigner.Native.DataContracts;
using DevExpress.XtraReports.Web.ReportDesigner.Native.Services;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    [ReportWebHookInfo(ReportWebHookType.ReportDesigner, "getData")]
    public class ReportModelParametersLoadingReportHook : ReportWebHookBase<OpenSubreportContract>
    {
        public ReportModelParametersLoadingReportHook(ReportWebHookKey key) : base(key)
        {
        }

        protected override async Task ProcessCore(ReportWebHookContext context, OpenSubreportContract request)
        {
            // The static storage service must be registered before any designer data request
            // arrives.
            if (!ReportStorageWebService.IsRegister) {
                throw new Exception("ReportStorageWebService is not registered");
            }

            // Only URLs the storage service accepts are read; any other URL ends in an "Invalid
            // URL" exception.
            if (ReportStorageService.IsValidUrl(request.ReportUrl)) {
                IDataSourceFieldListService dataSourceFieldListService = context.GetService<IDataSourceFieldListService>();
                IDataSourcesJSContentGenerator dataSourcesJsContentGenerator = context.GetService<IDataSourcesJSContentGenerator>();
                var reportModelStore = context.GetService<IReportModelStore>();
                var dataSourceBuilder = context.GetService<IReportParametersConfiguration>();

                // The stored layout bytes are read into a memory stream and deserialized into an
                // XtraReport; the stream is disposed once the response has been set.
                byte[] data = ReportStorageService.GetData(request.ReportUrl);
                using (MemoryStream memoryStream = new MemoryStream(data)) {
                    XtraReport report = XtraReport.FromStream(memoryStream, true);
                    
                    // Only reports that name a model are configured, with no settings.
                    if (report is IReportModelNameProvider nameProvider) {
                        var modelName = nameProvider.ModelName;
                        var model = reportModelStore.Get(modelName);
                        // The returned task is awaited, so parameters are configured before
                        // the layout is serialized.
                        await dataSourceBuilder.Configure(report, model, null);
                    }

                    System.Collections.Generic.IDictionary<object, string> dictionary;
                    // The layout serializer also outputs an object-to-name map, which is handed to
                    // the field list service together with the report.
                    string reportLayoutJson = ReportLayoutJsonSerializer.GenerateReportLayoutJson(report, out dictionary);


                    var additionalParameters =
                        new System.Collections.Generic.Dictionary<string, object>();

                    var reportDataSourceses = dataSourceFieldListService.GetReportDataSources(report,
                        dictionary,
                        additionalParameters, 
                        true);


                    // Generated client data source content is converted to contract objects for
                    // the response.
                    DataSourceInfo[] dataSourceInfoArray =
                        ContractConverter.ConvertToContracts(
                            dataSourcesJsContentGenerator.Generate(reportDataSourceses.DataSources));

                    // The response carries the data source references, the converted data sources
                    // and the layout JSON together.
                    var dto = new OpenSubreportResponse
                    {
                        DataSourceRefInfo = reportDataSourceses.DataSourceRefs,
                        DataSources = dataSourceInfoArray,
                        ReportLayout = reportLayoutJson
                    };


                    var actionResult =
                        new JsonHttpActionResult<OpenSubreportResponse>(
                            new DevExpress.XtraReports.Web.Native.ClientControls.DataContracts.JsonResultWrapper<
                                OpenSubreportResponse>
                            {
                                Result = dto, Success = true
                            }, System.Net.HttpStatusCode.OK);

                    context.Handled(actionResult);
                }
            }
            else {
                throw new Exception("Invalid URL");
            }
        }
    }
}
