/*
 * Builds report documents with a runtime data source and a processing step before printing.
 * InitializeReport swaps the report's data source for a cached runtime object found by report name
 * and ObjectDataSource name. StartBuild attaches BeforePrint and AfterPrint handlers. BeforePrint
 * runs the report processor and cancels printing on Cancel or on an exception. The handlers are
 * removed after printing, on cancel, or when StartBuild throws, so a report built again does not
 * collect duplicate handlers.
 */
using DevExpress.DataAccess.ObjectBinding;
using DevExpress.Utils;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Native.ClientControls.Services;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.WebDocumentViewer;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using Microsoft.Extensions.Logging;
using System;
using System.Drawing.Printing;

namespace VALNOTEC.BELROTIX.Reports.Processing
{
    public class CustomDocumentBuilder : DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services.DocumentBuilder, IDocumentBuilder
    {

        private readonly IReportRuntimeDataSourceCache dataSourceCache;
        private readonly IReportRuntimeDataSourceCacheKeyGenerator keyGenerator;
        private readonly IReportProcessingService reportProcessor;
        private readonly Microsoft.Extensions.Logging.ILogger<CustomDocumentBuilder> logger;

        public CustomDocumentBuilder(
            IReportRuntimeDataSourceCache dataSourceCache,
            IReportRuntimeDataSourceCacheKeyGenerator keyGenerator,
            IReportProcessingService reportProcessor,
            Microsoft.Extensions.Logging.ILoggerFactory loggerFactory,
            IDocumentManagementService documentManagementService,
            UrlResolver urlResolver,
            ILocalizerService localizerService,
            ReportStorageWebExtension reportStorageWebExtension
        )
            : base(documentManagementService, urlResolver, localizerService, reportStorageWebExtension)
        {
            this.dataSourceCache = dataSourceCache ?? throw new ArgumentNullException(nameof(dataSourceCache));
            this.keyGenerator = keyGenerator ?? throw new ArgumentNullException(nameof(keyGenerator));
            this.reportProcessor = reportProcessor ?? throw new ArgumentNullException(nameof(reportProcessor));

            logger = loggerFactory.CreateLogger<CustomDocumentBuilder>();
        }

        /// <summary>
        /// This method hides the base one with new, and the class lists IDocumentBuilder again, so
        /// calls through that interface reach it.
        /// </summary>
        public new void InitializeReport(XtraReport report, DevExpress.XtraReports.Web.WebDocumentViewer.ReportBuildProperties buildProperties)
        {
            // The name is null when the current data source is not an ObjectDataSource, and the
            // key is built with that null name.
            var name = (report.DataSource as ObjectDataSource)?.Name;
            var key = keyGenerator.GenerateKey(report.Name, name);
            var dataSource = dataSourceCache.Retrieve(key);

            // The cached object is wrapped in a new ObjectDataSource that takes its name from the
            // cached object. This replaces whatever data source the report had.
            report.DataSource = new ObjectDataSource
            {
                Name = dataSource.Name,
                DataSource = dataSource
            };

            base.InitializeReport(report, buildProperties);
        }

        public new string StartBuild(XtraReport report, Action customizeBuildingThread)
        {
            try
            {
                // The handlers are attached before base.StartBuild so they are in place for the
                // build that follows.
                report.AfterPrint += Report_AfterPrint;
                report.BeforePrint += Report_BeforePrint;
                return base.StartBuild(report, customizeBuildingThread);
            }
            catch (Exception exception)
            {
                logger.LogReportException(exception);
                // If starting the build fails, the handlers just added are removed before the
                // exception is passed on.
                CleanUp(report);
                throw exception;
            }
        }

        private void Report_BeforePrint(object sender, PrintEventArgs e)
        {
            var report = sender as XtraReport;
            try
            {
                var result=reportProcessor.Process(report);
                if(result== ReportProcessingResult.Cancel)
                {
                    // Cancel stops printing and removes the handlers, because AfterPrint may not
                    // run to remove them.
                    e.Cancel = true;
                    CleanUp(report);
                }
            }
            catch (Exception exception)
            {
                // A processor exception is logged and cancels the print instead of spreading into
                // the build.
                logger.LogReportException(exception);
                e.Cancel = true;
                CleanUp(report);
            }
        }

        private void Report_AfterPrint(object sender, EventArgs e)
        {
            var report = sender as XtraReport;
            // Removes the handlers once printing finishes, so each StartBuild call subscribes only
            // once at a time.
            CleanUp(report);
        }

        private void CleanUp(XtraReport report)
        {
            // A sender that is not an XtraReport arrives here as null and is ignored.
            if (report is null)
            {
                return;
            }
            report.BeforePrint -= Report_BeforePrint;
            report.AfterPrint -= Report_AfterPrint;
        }
    }
}
