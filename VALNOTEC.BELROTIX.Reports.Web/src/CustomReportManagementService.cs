/*
 * Starts report document builds for the web document viewer by replacing the base StartBuild. A
 * report tied to a cached report source is built through the cached-source path. Any other report
 * is first cloned by writing its layout to XML and reading it back, and the clone is built. The
 * constructor keeps its own references to the builders and document management services because
 * the replaced StartBuild has to pass them to reportManagementServiceLogic itself.
 */
using DevExpress.DataAccess.Web;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web;
using DevExpress.XtraReports.Web.Native.ClientControls;
using DevExpress.XtraReports.Web.Native.ClientControls.DataContracts;
using DevExpress.XtraReports.Web.Native.ClientControls.Services;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.WebDocumentViewer;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.DataContracts;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services;
using System;
using System.IO;

namespace VALNOTEC.BELROTIX.Reports.Web
{
    public class CustomReportManagementService : ReportManagementService, IReportManagementService
    {
        /// <summary>
        /// The constructor fills these four fields from its arguments, and the same arguments also
        /// go to the base constructor. The two document management services are told apart only by
        /// parameter position, so the order of the constructor arguments matters.
        /// </summary>
        private readonly IDocumentManagementService cachedDocumentSourceManagementService;
        private readonly ICachedDocumentBuilder cachedDocumentBuilder;
        private readonly IDocumentManagementService documentManagementService;
        private readonly IDocumentBuilder documentBuilder;
        public CustomReportManagementService(IDocumentBuilder documentBuilder, ICachedDocumentBuilder cachedDocumentBuilder, IReportStorage reportStorage, IReportCacheService reportCache, ICachedReportSourceWebWrapper sourceWebWrapper, IDocumentManagementService documentManagementService, IDocumentManagementService cachedDocumentSourceManagementService, IWebDocumentViewerReportResolver reportResolver, ICachedReportSourceWebResolver cachedReportSourceResolver, IWebDocumentViewerDrillThroughProcessor drillThroughProcessor, WebDocumentViewerOperationLogger operationLogger, IWebDocumentViewerAuthorizationService authorizationService, IConnectionProviderFactory connectionProviderFactory, IJsonDataConnectionProviderFactory jsonSourceProviderFactory, ILocalizerService localizerService, IWebDocumentViewerExceptionHandler exceptionHandler, IGuidGenerator guidGenerator, IDBSchemaProviderExFactory dBSchemaProviderExFactory, ReportStorageWebExtension reportStorageWebExtension) : base(documentBuilder, cachedDocumentBuilder, reportStorage, reportCache, sourceWebWrapper, documentManagementService, cachedDocumentSourceManagementService, reportResolver, cachedReportSourceResolver, drillThroughProcessor, operationLogger, authorizationService, connectionProviderFactory, jsonSourceProviderFactory, localizerService, exceptionHandler, guidGenerator, dBSchemaProviderExFactory, reportStorageWebExtension)
        {
            this.cachedDocumentSourceManagementService = cachedDocumentSourceManagementService;
            this.cachedDocumentBuilder = cachedDocumentBuilder;
            this.documentManagementService = documentManagementService;
            this.documentBuilder = documentBuilder;
        }

        /// <summary>
        /// This method hides the base one with new. The class lists IReportManagementService again,
        /// so calls made through that interface are mapped here, while calls through a
        /// ReportManagementService reference still run the base method.
        /// </summary>
        public new StartBuildResponse StartBuild(string id, string reportUrl, ReportBuildProperties buildProperties)
        {
            return DoWithReportById<StartBuildResponse>(id, reportUrl, (x, cachedReportSource) =>
            {
                // A cached report source is built through its own builder and management service,
                // and the report is not cloned.
                if (cachedReportSource != null)
                {
                    return reportManagementServiceLogic.StartBuildCachedReportSource(cachedDocumentSourceManagementService, cachedDocumentBuilder, x, cachedReportSource, id, reportUrl, OperationLogger, buildProperties);
                }
                // The build runs on a copy, so anything done to the report while it builds lands
                // on the clone and not on the instance that DoWithReportById handed in.
                var clone = CloneReport(x);
                return reportManagementServiceLogic.StartBuild(documentManagementService, documentBuilder, clone, id, reportUrl, OperationLogger, buildProperties);
            });
        }

        /// <summary>
        /// Copies a report by saving its layout to XML in memory and loading a new XtraReport from
        /// those bytes. Lookup settings are then set again on the copy's parameters.
        /// </summary>
        XtraReport CloneReport(XtraReport source)
        {
            using (var stream = new MemoryStream())
            {
                ReportLayoutJsonSerializer.SaveReportLayoutToXML(source, stream);
                // The stream is rewound after writing, because FromStream reads from the current
                // position and would otherwise find nothing.
                stream.Position = 0;
                var rep = XtraReport.FromStream(stream, true);

                // Settings are matched by position, using source.Parameters.IndexOf to index into
                // rep.Parameters. This relies on the loaded copy listing its parameters in the
                // same order. The copy gets the same LookUpSettings object, not a duplicate.
                // Parameters without lookup settings keep whatever the loaded layout gave them.
                foreach (var parameter in source.Parameters)
                {
                    if (parameter.LookUpSettings != null)
                    {
                        rep.Parameters[source.Parameters.IndexOf(parameter)].LookUpSettings = parameter.LookUpSettings;
                    }
                }
                return rep;
            }
        }

    }
}
