/*
 * Dispatches an incoming report request to the hook registered for its type and action name, and
 * runs it in a new context built on the injected service provider. The returned context holds the
 * request fields and whatever the hook stored, such as a result object.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Reports.Data;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Parameters;
using DevExpress.DataAccess.Native.Web;
using DevExpress.XtraReports.Web.Native.ClientControls;
using DevExpress.XtraReports.Web.Native.ClientControls.DataContracts;
using DevExpress.XtraReports.Web.ReportDesigner.Native.Services;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.Services;
using DevExpress.XtraReports.Web.WebDocumentViewer;
using DevExpress.XtraReports.Web.ReportDesigner.Native.DataContracts;
using DevExpress.XtraReports.UI;
using DevExpress.XtraReports.Web.ReportDesigner;
using DevExpress.XtraReports.Web.WebDocumentViewer.Native.DataContracts;

namespace VALNOTEC.BELROTIX.Reports.Web.Hooks
{
    public class DefaulReportWebHookService : IReportWebHookService
    {
        private readonly IReportWebHookStore webHookStore;
        private readonly IServiceProvider serviceProvider;

        public DefaulReportWebHookService(IReportWebHookStore webHookStore, IServiceProvider serviceProvider)
        {
            this.webHookStore = webHookStore;
            this.serviceProvider = serviceProvider;
        }

        public async Task<ReportWebHookContext> ProcessHook(ReportWebHookType type, NameValueCollection request)
        {
            // The action name comes from the "DXXRDV" request field.
            var actionName = request["DXXRDV"];

            var hook = webHookStore.GetHook(type, actionName);
            if (hook == null)
            {
                // An unknown type/action pair is an error, not a pass-through.
                throw new Exception($"Doesn't find hook for type {type} and action {actionName}");
            }

            return await ProcessHook(hook, request, serviceProvider);
        }

        private async Task<ReportWebHookContext> ProcessHook(IReportWebHook hook, NameValueCollection request,
            IServiceProvider serviceProvider)
        {
            // A new context is created per call, so parameters are never shared between requests.
            var context = new ReportWebHookContext(serviceProvider);
            if (request != null) {
                foreach (var key in request.AllKeys) {
                    // Each request field is copied with a "_" prefix, e.g. DXXRDV=openReport
                    // becomes "_DXXRDV" = "openReport"; a null request leaves the parameters
                    // empty.
                    context.Parameters["_" + key] = request[key];
                }
            }

            await hook.Process(context);
            return context;
        }
    }
}
