// Stands in for DevExpress.XtraReports.Web.WebDocumentViewer and its Native/DataContracts namespaces
// (DevExpress.XtraReports.Web): report resolvers, exception handler, operation logger, service container, report
// identities and the viewer's request/response contracts.
using System;
using System.Collections.Generic;
using System.IO;
using OnDeserializedAttribute = System.Runtime.Serialization.OnDeserializedAttribute;
using StreamingContext = System.Runtime.Serialization.StreamingContext;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.ClientControls;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.Extensions.Native;
using DevExpress.XtraReports.Web.Native.ClientControls;

namespace DevExpress.XtraReports.Web
{
    /// <summary>A report given by the application with its built document kept in its cache.</summary>
    public class CachedReportSourceWeb
    {
        public CachedReportSourceWeb(XtraReport report)
        {
            Report = report;
        }

        public XtraReport Report { get; }
    }
}

namespace DevExpress.XtraReports.Web.ClientControls
{
    public interface IExceptionHandler
    {
        string GetExceptionMessage(Exception exception);

        string GetUnknownExceptionMessage(Exception exception);
    }
}

namespace DevExpress.XtraReports.Web.WebDocumentViewer
{
    public interface ICachedReportSourceWebResolver
    {
        bool TryGetCachedReportSourceWeb(string reportName, out CachedReportSourceWeb cachedReportSourceWeb);
    }

    /// <summary>By default the application provides no cached report sources.</summary>
    public class CachedReportSourceWebResolver : ICachedReportSourceWebResolver
    {
        public bool TryGetCachedReportSourceWeb(string reportName, out CachedReportSourceWeb cachedReportSourceWeb)
        {
            cachedReportSourceWeb = null;
            return false;
        }
    }

    public interface IWebDocumentViewerReportResolver
    {
        XtraReport Resolve(string reportEntry);
    }

    /// <summary>Loads a report by URL from the registered report storage.</summary>
    public class WebDocumentViewerReportResolver : IWebDocumentViewerReportResolver
    {
        public XtraReport Resolve(string reportEntry)
        {
            var storage = ReportStorageWebExtension.Current;
            if (storage == null || string.IsNullOrEmpty(reportEntry) || !storage.IsValidUrl(reportEntry))
            {
                return null;
            }
            var layout = storage.GetData(reportEntry);
            if (layout == null || layout.Length == 0)
            {
                return null;
            }
            using (var stream = new MemoryStream(layout))
            {
                return XtraReport.FromStream(stream, true);
            }
        }
    }

    public interface IWebDocumentViewerAuthorizationService
    {
    }

    public class WebDocumentViewerAuthorizationService : IWebDocumentViewerAuthorizationService
    {
    }

    public interface IWebDocumentViewerDrillThroughProcessor
    {
    }

    public class WebDocumentViewerDrillThroughProcessor : IWebDocumentViewerDrillThroughProcessor
    {
    }

    public interface IWebDocumentViewerExceptionHandler : IExceptionHandler
    {
    }

    public class WebDocumentViewerExceptionHandler : IWebDocumentViewerExceptionHandler
    {
        public WebDocumentViewerExceptionHandler()
        {
        }

        public virtual string GetExceptionMessage(Exception exception) => GetUnknownExceptionMessage(exception);

        public virtual string GetUnknownExceptionMessage(Exception exception) => "Internal Server Error";
    }

    public class ReportBuildProperties
    {
        public Dictionary<string, object> Parameters { get; set; }
    }

    /// <summary>Hooks for logging viewer operations; does nothing by default.</summary>
    public class WebDocumentViewerOperationLogger
    {
        public virtual void ReportOpening(string reportId, string documentId, XtraReport report)
        {
        }

        public virtual void ReportOpening(string reportId, CachedReportSourceWeb cachedReportSource, string documentId, XtraReport report)
        {
        }

        public virtual void BuildStarting(string reportId, string documentId, ReportBuildProperties buildProperties)
        {
        }
    }

    /// <summary>The application's services, for code that cannot take them by injection.</summary>
    public static class DefaultWebDocumentViewerContainer
    {
        public static IServiceProvider Current { get; set; }
    }
}

namespace DevExpress.XtraReports.Web.WebDocumentViewer.Native
{
    public class ReportInfo
    {
        public ReportInfo(XtraReport report, ReportMetadata metadata, CachedReportSourceWeb cachedReportSource)
        {
            Report = report;
            Metadata = metadata;
            CachedReportSource = cachedReportSource;
        }

        public XtraReport Report { get; }

        public ReportMetadata Metadata { get; }

        public CachedReportSourceWeb CachedReportSource { get; }

        public DateTime TimeStamp { get; set; } = DateTime.UtcNow;
    }

    public class CachedReportInfo : ReportInfo
    {
        public CachedReportInfo(XtraReport report, ReportMetadata metadata, CachedReportSourceWeb cachedReportSource)
            : base(report, metadata, cachedReportSource)
        {
        }
    }

    public class WebDocumentViewerReportIdentity
    {
        public WebDocumentViewerReportIdentity(string reportUrl, XtraReport report)
        {
            ReportUrl = reportUrl;
            Report = report;
        }

        public string ReportUrl { get; }

        public XtraReport Report { get; }
    }

    public class WebDocumentViewerCachedReportSourceIdentity
    {
        public WebDocumentViewerCachedReportSourceIdentity(string reportUrl, CachedReportSourceWeb cachedReportSource)
        {
            ReportUrl = reportUrl;
            CachedReportSource = cachedReportSource;
        }

        public string ReportUrl { get; }

        public CachedReportSourceWeb CachedReportSource { get; }
    }
}

namespace DevExpress.XtraReports.Web.WebDocumentViewer.Native.DataContracts
{
    public class ReportToPreview
    {
        public string ReportId { get; set; }

        public string ReportUrl { get; set; }

        public string DocumentId { get; set; }

        public ParametersInfo ParametersInfo { get; set; }

        public ExportOptions ExportOptions { get; set; }
    }

    public class ParametersInfo
    {
        public List<ParameterInfo> Parameters { get; set; } = new List<ParameterInfo>();
    }

    public class ParameterInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Type { get; set; }

        public object Value { get; set; }

        public bool Visible { get; set; }

        public bool AllowNull { get; set; }

        public bool MultiValue { get; set; }

        public List<LookUpValueInfo> LookUpValues { get; set; }
    }

    public class LookUpValueInfo
    {
        public object Value { get; set; }

        public string Description { get; set; }
    }

    public class StartBuildRequest
    {
        public string ReportId { get; set; }

        public string ReportUrl { get; set; }

        public Dictionary<string, object> Parameters { get; set; }

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            if (Parameters == null)
            {
                return;
            }
            foreach (var key in new List<string>(Parameters.Keys))
            {
                Parameters[key] = ActionHelper.ToPlainValue(Parameters[key]);
            }
        }
    }

    public class StartBuildResponse
    {
        public string DocumentId { get; set; }
    }

    public class DocumentRequest
    {
        public string DocumentId { get; set; }

        public int PageIndex { get; set; }

        public string Format { get; set; }
    }
}
