// Stands in for DevExpress.AspNetCore.Reporting (DevExpress.AspNetCore.Reporting): service registration, the web
// document viewer controller and its request handling (openReport, startBuild, getBuildStatus, getPage, exportTo,
// printDocument, closeReport, closeDocument).
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using DevExpress.AspNetCore.Reporting.Native;
using DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services;
using DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services;
using DevExpress.DataAccess.Web;
using DevExpress.XtraPrinting.WebClientUIControl.DataContracts;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.Native.ClientControls;
using DevExpress.XtraReports.Web.Native.ClientControls.DataContracts;
using DevExpress.XtraReports.Web.Native.ClientControls.Services;
using DevExpress.XtraReports.Web.ReportDesigner.Native.Services;
using DevExpress.XtraReports.Web.WebDocumentViewer;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.DataContracts;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace DevExpress.AspNetCore
{
    public static class ReportingServiceCollectionExtensions
    {
        /// <summary>Registers the viewer and designer services; the application may register its own over them afterwards.</summary>
        public static IServiceCollection AddDevExpressControls(this IServiceCollection services)
        {
            services.TryAddSingleton<IGuidGenerator, GuidGenerator>();
            services.TryAddSingleton<ILocalizerService, LocalizerService>();
            services.TryAddSingleton<UrlResolver>();
            services.TryAddSingleton<IReportCacheService, ReportCacheService>();
            services.TryAddSingleton<IReportStorage, InMemoryReportStorage>();
            services.TryAddSingleton<IDocumentManagementService, DocumentManagementService>();
            services.TryAddSingleton<ICachedReportSourceWebWrapper, CachedReportSourceWebWrapper>();
            services.TryAddSingleton<ICachedReportSourceWebResolver, CachedReportSourceWebResolver>();
            services.TryAddSingleton<IWebDocumentViewerReportResolver, WebDocumentViewerReportResolver>();
            services.TryAddSingleton<IWebDocumentViewerDrillThroughProcessor, WebDocumentViewerDrillThroughProcessor>();
            services.TryAddSingleton<IWebDocumentViewerAuthorizationService, WebDocumentViewerAuthorizationService>();
            services.TryAddSingleton<IWebDocumentViewerExceptionHandler, WebDocumentViewerExceptionHandler>();
            services.TryAddSingleton<WebDocumentViewerOperationLogger>();
            services.TryAddSingleton<NoConnectionProviderFactory>();
            services.TryAddSingleton<IConnectionProviderFactory>(p => p.GetRequiredService<NoConnectionProviderFactory>());
            services.TryAddSingleton<IJsonDataConnectionProviderFactory>(p => p.GetRequiredService<NoConnectionProviderFactory>());
            services.TryAddSingleton<IDBSchemaProviderExFactory>(p => p.GetRequiredService<NoConnectionProviderFactory>());
            services.TryAddTransient(p => ReportStorageWebExtension.Current);
            services.TryAddScoped<IDocumentBuilder, DocumentBuilder>();
            services.TryAddScoped<ICachedDocumentBuilder, CachedDocumentBuilder>();
            services.TryAddScoped<IReportManagementService, ReportManagementService>();
            services.TryAddScoped<IPreviewReportLayoutService, PreviewReportLayoutService>();
            services.TryAddSingleton<IDataSourceFieldListService, DataSourceFieldListService>();
            services.TryAddSingleton<IDataSourcesJSContentGenerator, DataSourcesJSContentGenerator>();
            services.TryAddScoped<IWebDocumentViewerMvcControllerService, WebDocumentViewerMvcControllerService>();
            services.TryAddScoped<IReportDesignerMvcControllerService, ReportDesignerMvcControllerService>();
            return services;
        }

        public static IApplicationBuilder UseDevExpressControls(this IApplicationBuilder app)
        {
            DefaultWebDocumentViewerContainer.Current = app.ApplicationServices;
            return app;
        }
    }
}

namespace DevExpress.AspNetCore.Reporting.Native
{
    public class ActionResultWrapper : IActionResult
    {
        public ActionResultWrapper(HttpActionResultBase result)
        {
            Result = result;
        }

        public HttpActionResultBase Result { get; }

        public Task ExecuteResultAsync(ActionContext context) => Result.ExecuteAsync(context.HttpContext.Response);
    }
}

namespace DevExpress.AspNetCore.Reporting.WebDocumentViewer
{
    public abstract class WebDocumentViewerController : Controller
    {
        private readonly IWebDocumentViewerMvcControllerService controllerService;

        protected WebDocumentViewerController(IWebDocumentViewerMvcControllerService controllerService)
        {
            this.controllerService = controllerService ?? throw new ArgumentNullException(nameof(controllerService));
        }

        public virtual async Task<IActionResult> Invoke()
        {
            return new ActionResultWrapper(await controllerService.Invoke(Request));
        }
    }
}

namespace DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services
{
    public interface IWebDocumentViewerMvcControllerService
    {
        Task<HttpActionResultBase> Invoke(HttpRequest request);
    }

    public class WebDocumentViewerMvcControllerService : IWebDocumentViewerMvcControllerService
    {
        private readonly IServiceProvider services;
        private readonly IWebDocumentViewerExceptionHandler exceptionHandler;

        public WebDocumentViewerMvcControllerService(IServiceProvider services, IWebDocumentViewerExceptionHandler exceptionHandler)
        {
            this.services = services;
            this.exceptionHandler = exceptionHandler;
        }

        public async Task<HttpActionResultBase> Invoke(HttpRequest request)
        {
            try
            {
                var values = await ReadValues(request);
                var arg = values["arg"] == null ? null : Uri.UnescapeDataString(values["arg"]);
                return Process(values["actionKey"], arg);
            }
            catch (Exception exception)
            {
                return Error(exceptionHandler.GetExceptionMessage(exception));
            }
        }

        private HttpActionResultBase Process(string actionKey, string arg)
        {
            switch (actionKey)
            {
                case "openReport":
                    var report = services.GetRequiredService<IWebDocumentViewerReportResolver>().Resolve(arg);
                    if (report == null)
                    {
                        return Error("The report '" + arg + "' was not found.");
                    }
                    return Json(ReportManagementServiceLogic.GetReportToPreview(new WebDocumentViewerReportIdentity(arg, report), report.ExportOptions,
                        services.GetRequiredService<IDocumentManagementService>(), services.GetRequiredService<IReportManagementService>(),
                        services.GetRequiredService<IConnectionProviderFactory>(), services.GetRequiredService<IJsonDataConnectionProviderFactory>(),
                        services.GetRequiredService<WebDocumentViewerOperationLogger>(), services.GetRequiredService<IDBSchemaProviderExFactory>(),
                        ReportStorageWebExtension.Current));
                case "startBuild":
                    var build = ActionHelper.Read<StartBuildRequest>(arg);
                    return Json(services.GetRequiredService<IReportManagementService>()
                        .StartBuild(build.ReportId, build.ReportUrl, new ReportBuildProperties { Parameters = build.Parameters }));
                case "getBuildStatus":
                    var status = GetDocument(arg, out var statusId);
                    return Json(new DocumentBuildStatus { DocumentId = statusId, ProgressPercent = 100, Completed = true, PageCount = status.Pages.Count });
                case "getPage":
                    var pageRequest = ActionHelper.Read<DocumentRequest>(arg);
                    var document = GetDocument(pageRequest.DocumentId);
                    if (pageRequest.PageIndex < 0 || pageRequest.PageIndex >= document.Pages.Count)
                    {
                        return Error("Page " + pageRequest.PageIndex + " does not exist.");
                    }
                    return Json(new PageResponse
                    {
                        DocumentId = pageRequest.DocumentId,
                        PageIndex = pageRequest.PageIndex,
                        PageCount = document.Pages.Count,
                        Content = document.Pages[pageRequest.PageIndex].ToHtml()
                    });
                case "exportTo":
                case "printDocument":
                    var exportRequest = ActionHelper.Read<DocumentRequest>(arg);
                    var exported = GetDocument(exportRequest.DocumentId);
                    var format = actionKey == "printDocument" ? "pdf" : (exportRequest.Format ?? "pdf").ToLowerInvariant();
                    var name = exported.DisplayName ?? exported.Name ?? "report";
                    using (var stream = new MemoryStream())
                    {
                        switch (format)
                        {
                            case "pdf":
                                exported.ExportToPdf(stream);
                                return new FileHttpActionResult(stream.ToArray(), "application/pdf", name + ".pdf");
                            case "html":
                                exported.ExportToHtml(stream);
                                return new FileHttpActionResult(stream.ToArray(), "text/html", name + ".html");
                            default:
                                return Error("Export to '" + format + "' is not supported.");
                        }
                    }
                case "closeReport":
                    services.GetRequiredService<IReportStorage>().Remove(ReadId(arg));
                    services.GetRequiredService<IReportCacheService>().Remove(ReadId(arg));
                    return Json(true);
                case "closeDocument":
                    services.GetRequiredService<IDocumentManagementService>().Remove(ReadId(arg));
                    return Json(true);
                default:
                    return Error("Unknown action '" + actionKey + "'.");
            }
        }

        private XtraReports.UI.XtraReport GetDocument(string arg, out string documentId)
        {
            documentId = arg != null && arg.TrimStart().StartsWith("{") ? ActionHelper.Read<DocumentRequest>(arg).DocumentId : ReadId(arg);
            return GetDocument(documentId);
        }

        private XtraReports.UI.XtraReport GetDocument(string documentId)
        {
            return services.GetRequiredService<IDocumentManagementService>().Get(documentId)
                ?? throw new InvalidOperationException("The document '" + documentId + "' does not exist.");
        }

        private static string ReadId(string arg) => arg == null ? null : ActionHelper.Read<string>(arg);

        internal static async Task<NameValueCollection> ReadValues(HttpRequest request)
        {
            var values = new NameValueCollection();
            foreach (var item in request.Query)
            {
                values[item.Key] = item.Value;
            }
            if (request.HasFormContentType)
            {
                foreach (var item in await request.ReadFormAsync())
                {
                    values[item.Key] = item.Value;
                }
            }
            return values;
        }

        internal static HttpActionResultBase Json<T>(T value) =>
            new JsonHttpActionResult<T>(new JsonResultWrapper<T> { Result = value, Success = true }, HttpStatusCode.OK);

        internal static HttpActionResultBase Error(string message) =>
            new JsonHttpActionResult<object>(new JsonResultWrapper<object> { Success = false, Error = message }, HttpStatusCode.BadRequest);
    }
}
