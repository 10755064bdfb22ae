// Stands in for DevExpress.AspNetCore.Reporting.ReportDesigner (DevExpress.AspNetCore.Reporting): the report designer
// controller and its request handling for saving a layout through the registered report storage (setData to the
// report's own URL, setNewData to a new one).
using System;
using System.IO;
using System.Threading.Tasks;
using DevExpress.AspNetCore.Reporting.Native;
using DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services;
using DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.Extensions;
using DevExpress.XtraReports.Web.Native.ClientControls;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace DevExpress.AspNetCore.Reporting.ReportDesigner
{
    public abstract class ReportDesignerController : Controller
    {
        private readonly IReportDesignerMvcControllerService controllerService;

        protected ReportDesignerController(IReportDesignerMvcControllerService controllerService)
        {
            this.controllerService = controllerService ?? throw new ArgumentNullException(nameof(controllerService));
        }

        public virtual async Task<IActionResult> Invoke()
        {
            return new ActionResultWrapper(await controllerService.Invoke(Request));
        }
    }
}

namespace DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services
{
    public interface IReportDesignerMvcControllerService
    {
        Task<HttpActionResultBase> Invoke(HttpRequest request);
    }

    /// <summary>The designer's save requests: arg is {reportLayout: the layout XML, base64 encoded; reportUrl}.</summary>
    public class ReportDesignerMvcControllerService : IReportDesignerMvcControllerService
    {
        public async Task<HttpActionResultBase> Invoke(HttpRequest request)
        {
            var values = await WebDocumentViewerMvcControllerService.ReadValues(request);
            var actionKey = values["actionKey"];
            if (actionKey != "setData" && actionKey != "setNewData")
            {
                return WebDocumentViewerMvcControllerService.Error("Unknown action '" + actionKey + "'.");
            }

            var save = ActionHelper.Read<SaveReportRequest>(Uri.UnescapeDataString(values["arg"] ?? string.Empty))
                ?? throw new ArgumentException("The request holds no report layout.");
            var storage = ReportStorageWebExtension.Current ?? throw new InvalidOperationException("No report storage is registered.");
            XtraReport report;
            using (var stream = new MemoryStream(Convert.FromBase64String(save.ReportLayout ?? string.Empty)))
            {
                report = XtraReport.FromStream(stream, true);
            }

            if (actionKey == "setNewData")
            {
                return WebDocumentViewerMvcControllerService.Json(storage.SetNewData(report, save.ReportUrl));
            }
            if (!storage.IsValidUrl(save.ReportUrl) || !storage.CanSetData(save.ReportUrl))
            {
                return WebDocumentViewerMvcControllerService.Error("The report '" + save.ReportUrl + "' cannot be saved.");
            }
            storage.SetData(report, save.ReportUrl);
            return WebDocumentViewerMvcControllerService.Json(save.ReportUrl);
        }

        private class SaveReportRequest
        {
            public string ReportLayout { get; set; }

            public string ReportUrl { get; set; }
        }
    }
}
