// Stands in for DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services (DevExpress.XtraReports.Web): the
// stores of opened reports and built documents, the report management service (open, start build) and its logic,
// and the document builder that applies parameter values and builds the document.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.DataAccess.Web;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Native;
using DevExpress.XtraReports.Parameters;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.Extensions.Native;
using DevExpress.XtraReports.Web.Native.ClientControls.Services;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.DataContracts;

namespace DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services
{
    public interface IReportCacheService
    {
        bool TryGetValue(string reportId, out CachedReportInfo reportInfo);

        CachedReportInfo AddOrUpdate(string reportId, CachedReportInfo reportInfo, Func<string, CachedReportInfo, CachedReportInfo> update);

        void Remove(string reportId);
    }

    public class ReportCacheService : IReportCacheService
    {
        private readonly ConcurrentDictionary<string, CachedReportInfo> items = new ConcurrentDictionary<string, CachedReportInfo>();

        public bool TryGetValue(string reportId, out CachedReportInfo reportInfo) => items.TryGetValue(reportId ?? string.Empty, out reportInfo);

        public CachedReportInfo AddOrUpdate(string reportId, CachedReportInfo reportInfo, Func<string, CachedReportInfo, CachedReportInfo> update) =>
            items.AddOrUpdate(reportId, reportInfo, update);

        public void Remove(string reportId) => items.TryRemove(reportId, out _);
    }

    /// <summary>Reports opened in the viewer, by report id.</summary>
    public interface IReportStorage
    {
        void Add(string reportId, ReportInfo reportInfo);

        ReportInfo Get(string reportId);

        void UpdateTimeStamp(string reportId);

        void Remove(string reportId);
    }

    public class InMemoryReportStorage : IReportStorage
    {
        private readonly ConcurrentDictionary<string, ReportInfo> items = new ConcurrentDictionary<string, ReportInfo>();

        public void Add(string reportId, ReportInfo reportInfo) => items[reportId] = reportInfo;

        public ReportInfo Get(string reportId) => reportId != null && items.TryGetValue(reportId, out var info) ? info : null;

        public void UpdateTimeStamp(string reportId)
        {
            var info = Get(reportId);
            if (info != null)
            {
                info.TimeStamp = DateTime.UtcNow;
            }
        }

        public void Remove(string reportId) => items.TryRemove(reportId, out _);
    }

    /// <summary>Built documents, by document id.</summary>
    public interface IDocumentManagementService
    {
        string Add(XtraReport document);

        XtraReport Get(string documentId);

        void Remove(string documentId);
    }

    public class DocumentManagementService : IDocumentManagementService
    {
        private readonly ConcurrentDictionary<string, XtraReport> documents = new ConcurrentDictionary<string, XtraReport>();
        private readonly IGuidGenerator guidGenerator;

        public DocumentManagementService(IGuidGenerator guidGenerator)
        {
            this.guidGenerator = guidGenerator;
        }

        public string Add(XtraReport document)
        {
            var id = guidGenerator.GenerateGuid();
            documents[id] = document;
            return id;
        }

        public XtraReport Get(string documentId) => documentId != null && documents.TryGetValue(documentId, out var document) ? document : null;

        public void Remove(string documentId) => documents.TryRemove(documentId, out _);
    }

    public interface ICachedReportSourceWebWrapper
    {
        XtraReport GetReport(CachedReportSourceWeb cachedReportSource);
    }

    public class CachedReportSourceWebWrapper : ICachedReportSourceWebWrapper
    {
        public XtraReport GetReport(CachedReportSourceWeb cachedReportSource) => cachedReportSource?.Report;
    }

    public interface IDocumentBuilder
    {
        void InitializeReport(XtraReport report, ReportBuildProperties buildProperties);

        string StartBuild(XtraReport report, Action customizeBuildingThread);
    }

    public interface ICachedDocumentBuilder
    {
        string StartBuild(CachedReportSourceWeb cachedReportSource, ReportBuildProperties buildProperties);
    }

    public class DocumentBuilder : IDocumentBuilder
    {
        private readonly IDocumentManagementService documentManagementService;

        public DocumentBuilder(IDocumentManagementService documentManagementService, UrlResolver urlResolver, ILocalizerService localizerService, ReportStorageWebExtension reportStorageWebExtension)
        {
            this.documentManagementService = documentManagementService;
        }

        /// <summary>Sets the parameter values the viewer sent.</summary>
        public void InitializeReport(XtraReport report, ReportBuildProperties buildProperties)
        {
            if (buildProperties?.Parameters == null)
            {
                return;
            }
            foreach (var pair in buildProperties.Parameters)
            {
                var parameter = report.Parameters[pair.Key];
                if (parameter != null)
                {
                    parameter.Value = ConvertParameterValue(parameter, pair.Value);
                }
            }
        }

        /// <summary>
        /// This stub builds the document synchronously with CreateDocument on the calling thread,
        /// and runs customizeBuildingThread on that same thread. In DevExpress the Web Document
        /// Viewer builds documents in the background, and the client polls for build status. Here
        /// the returned id only refers to a document that is already complete.
        /// </summary>
        public string StartBuild(XtraReport report, Action customizeBuildingThread)
        {
            customizeBuildingThread?.Invoke();
            report.CreateDocument();
            return documentManagementService.Add(report);
        }

        private static object ConvertParameterValue(Parameter parameter, object value)
        {
            if (value == null)
            {
                return null;
            }
            if (parameter.MultiValue)
            {
                var items = value is IEnumerable list && !(value is string) ? list.Cast<object>() : new[] { value };
                return items.Select(i => LayoutXml.ConvertValue(i, parameter.Type)).ToArray();
            }
            return LayoutXml.ConvertValue(value, parameter.Type);
        }
    }

    public class CachedDocumentBuilder : ICachedDocumentBuilder
    {
        private readonly IDocumentManagementService documentManagementService;

        public CachedDocumentBuilder(IDocumentManagementService documentManagementService)
        {
            this.documentManagementService = documentManagementService;
        }

        /// <summary>
        /// buildProperties is ignored here, so parameter values sent by the viewer are not applied
        /// to a cached report source before its build. DevExpress applies them before it builds the
        /// document.
        /// </summary>
        public string StartBuild(CachedReportSourceWeb cachedReportSource, ReportBuildProperties buildProperties)
        {
            var report = cachedReportSource.Report;
            report.CreateDocument();
            return documentManagementService.Add(report);
        }
    }

    public interface IReportManagementService
    {
        /// <summary>Keeps an opened report and gives its id.</summary>
        string RegisterReport(XtraReport report, string reportUrl, CachedReportSourceWeb cachedReportSource);

        StartBuildResponse StartBuild(string id, string reportUrl, ReportBuildProperties buildProperties);
    }

    public class ReportManagementService : IReportManagementService
    {
        private readonly IDocumentBuilder documentBuilder;
        private readonly ICachedDocumentBuilder cachedDocumentBuilder;
        private readonly IReportStorage reportStorage;
        private readonly IReportCacheService reportCache;
        private readonly IDocumentManagementService documentManagementService;
        private readonly IDocumentManagementService cachedDocumentSourceManagementService;
        private readonly IWebDocumentViewerReportResolver reportResolver;
        private readonly IGuidGenerator guidGenerator;
        protected readonly ReportManagementServiceLogic reportManagementServiceLogic = new ReportManagementServiceLogic();

        public ReportManagementService(IDocumentBuilder documentBuilder, ICachedDocumentBuilder cachedDocumentBuilder, IReportStorage reportStorage, IReportCacheService reportCache, ICachedReportSourceWebWrapper sourceWebWrapper, IDocumentManagementService documentManagementService, IDocumentManagementService cachedDocumentSourceManagementService, IWebDocumentViewerReportResolver reportResolver, ICachedReportSourceWebResolver cachedReportSourceResolver, IWebDocumentViewerDrillThroughProcessor drillThroughProcessor, WebDocumentViewerOperationLogger operationLogger, IWebDocumentViewerAuthorizationService authorizationService, IConnectionProviderFactory connectionProviderFactory, IJsonDataConnectionProviderFactory jsonSourceProviderFactory, ILocalizerService localizerService, IWebDocumentViewerExceptionHandler exceptionHandler, IGuidGenerator guidGenerator, IDBSchemaProviderExFactory dBSchemaProviderExFactory, ReportStorageWebExtension reportStorageWebExtension)
        {
            this.documentBuilder = documentBuilder;
            this.cachedDocumentBuilder = cachedDocumentBuilder;
            this.reportStorage = reportStorage;
            this.reportCache = reportCache;
            this.documentManagementService = documentManagementService;
            this.cachedDocumentSourceManagementService = cachedDocumentSourceManagementService;
            this.reportResolver = reportResolver;
            this.guidGenerator = guidGenerator;
            OperationLogger = operationLogger;
        }

        protected WebDocumentViewerOperationLogger OperationLogger { get; }

        public string RegisterReport(XtraReport report, string reportUrl, CachedReportSourceWeb cachedReportSource)
        {
            var id = guidGenerator.GenerateGuid();
            reportStorage.Add(id, new ReportInfo(report, new ReportMetadata { ReportUrl = reportUrl }, cachedReportSource));
            return id;
        }

        public StartBuildResponse StartBuild(string id, string reportUrl, ReportBuildProperties buildProperties)
        {
            return DoWithReportById(id, reportUrl, (report, cachedReportSource) => cachedReportSource != null
                ? reportManagementServiceLogic.StartBuildCachedReportSource(cachedDocumentSourceManagementService, cachedDocumentBuilder, report, cachedReportSource, id, reportUrl, OperationLogger, buildProperties)
                : reportManagementServiceLogic.StartBuild(documentManagementService, documentBuilder, report, id, reportUrl, OperationLogger, buildProperties));
        }

        /// <summary>Runs the action on the report opened under the id (cached, stored, or resolved from its URL).</summary>
        protected T DoWithReportById<T>(string id, string reportUrl, Func<XtraReport, CachedReportSourceWeb, T> action)
        {
            if (reportCache.TryGetValue(id, out var cached))
            {
                return action(cached.Report, cached.CachedReportSource);
            }

            var info = reportStorage.Get(id);
            if (info != null)
            {
                reportStorage.UpdateTimeStamp(id);
                return action(info.Report, info.CachedReportSource);
            }

            var report = string.IsNullOrEmpty(reportUrl) ? null : reportResolver.Resolve(reportUrl);
            if (report == null)
            {
                throw new InvalidOperationException("The report '" + (id ?? reportUrl) + "' is not open.");
            }
            return action(report, null);
        }
    }

    public class ReportManagementServiceLogic
    {
        public StartBuildResponse StartBuild(IDocumentManagementService documentManagementService, IDocumentBuilder documentBuilder, XtraReport report, string reportId, string reportUrl, WebDocumentViewerOperationLogger logger, ReportBuildProperties buildProperties)
        {
            logger.BuildStarting(reportId, null, buildProperties);
            documentBuilder.InitializeReport(report, buildProperties);
            var documentId = documentBuilder.StartBuild(report, null);
            return new StartBuildResponse { DocumentId = documentId };
        }

        public StartBuildResponse StartBuildCachedReportSource(IDocumentManagementService documentManagementService, ICachedDocumentBuilder documentBuilder, XtraReport report, CachedReportSourceWeb cachedReportSource, string reportId, string reportUrl, WebDocumentViewerOperationLogger logger, ReportBuildProperties buildProperties)
        {
            logger.BuildStarting(reportId, null, buildProperties);
            return new StartBuildResponse { DocumentId = documentBuilder.StartBuild(cachedReportSource, buildProperties) };
        }

        public static ReportToPreview GetReportToPreview(WebDocumentViewerReportIdentity identity, ExportOptions exportOptions, IDocumentManagementService documentManagementService, IReportManagementService reportManagementService, IConnectionProviderFactory connectionProviderFactory, IJsonDataConnectionProviderFactory jsonDataConnectionProviderFactory, WebDocumentViewerOperationLogger logger, IDBSchemaProviderExFactory dbSchemaProviderExFactory, ReportStorageWebExtension reportStorageWebExtension)
        {
            var reportId = reportManagementService.RegisterReport(identity.Report, identity.ReportUrl, null);
            logger.ReportOpening(reportId, null, identity.Report);
            return new ReportToPreview
            {
                ReportId = reportId,
                ReportUrl = identity.ReportUrl,
                ParametersInfo = GetParametersInfo(identity.Report, null),
                ExportOptions = exportOptions
            };
        }

        public static ReportToPreview GetCachedReportSourceToPreview(WebDocumentViewerCachedReportSourceIdentity identity, ExportOptions exportOptions, IDocumentManagementService documentManagementService, IReportManagementService reportManagementService, IConnectionProviderFactory connectionProviderFactory, IJsonDataConnectionProviderFactory jsonDataConnectionProviderFactory, WebDocumentViewerOperationLogger logger, IDBSchemaProviderExFactory dbSchemaProviderExFactory, ReportStorageWebExtension reportStorageWebExtension)
        {
            var report = identity.CachedReportSource.Report;
            var reportId = reportManagementService.RegisterReport(report, identity.ReportUrl, identity.CachedReportSource);
            logger.ReportOpening(reportId, identity.CachedReportSource, null, report);
            return new ReportToPreview
            {
                ReportId = reportId,
                ReportUrl = identity.ReportUrl,
                ParametersInfo = GetParametersInfo(report, identity.CachedReportSource),
                ExportOptions = exportOptions
            };
        }

        /// <summary>The report's parameters with their values and look-up values, as the viewer's parameter panel shows them.</summary>
        public static ParametersInfo GetParametersInfo(XtraReport report, CachedReportSourceWeb cachedReportSource)
        {
            var info = new ParametersInfo();
            foreach (var parameter in report.Parameters)
            {
                info.Parameters.Add(new ParameterInfo
                {
                    Name = parameter.Name,
                    Description = parameter.Description,
                    Type = parameter.Type?.FullName,
                    Value = parameter.Value,
                    Visible = parameter.Visible,
                    AllowNull = parameter.AllowNull,
                    MultiValue = parameter.MultiValue,
                    LookUpValues = GetLookUpValues(parameter.LookUpSettings)
                });
            }
            return info;
        }

        private static List<LookUpValueInfo> GetLookUpValues(LookUpSettings settings)
        {
            switch (settings)
            {
                case StaticListLookUpSettings staticList:
                    return staticList.LookUpValues.Select(v => new LookUpValueInfo { Value = v.Value, Description = v.Description }).ToList();
                case DynamicListLookUpSettings dynamicList:
                    var rows = EvaluatorRows.For(dynamicList.DataSource is DevExpress.DataAccess.ObjectBinding.ObjectDataSource ods ? ods.GetDataObject() : dynamicList.DataSource);
                    var value = rows.Properties?.Find(dynamicList.ValueMember ?? string.Empty, true);
                    var display = rows.Properties?.Find(dynamicList.DisplayMember ?? string.Empty, true) ?? value;
                    var sort = rows.Properties?.Find(dynamicList.SortMember ?? string.Empty, true);
                    if (value == null)
                    {
                        return new List<LookUpValueInfo>();
                    }
                    IEnumerable<object> items = rows.Rows.Cast<object>();
                    if (sort != null && dynamicList.SortOrder != ColumnSortOrder.None)
                    {
                        var comparer = Comparer<object>.Create(EvaluatorContext.Compare);
                        items = dynamicList.SortOrder == ColumnSortOrder.Descending
                            ? items.OrderByDescending(sort.GetValue, comparer)
                            : items.OrderBy(sort.GetValue, comparer);
                    }
                    return items.Select(r => new LookUpValueInfo { Value = value.GetValue(r), Description = EvaluatorContext.ToText(display.GetValue(r)) }).ToList();
                default:
                    return null;
            }
        }
    }
}
