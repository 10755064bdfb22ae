/*
 * Serves the report document viewer endpoint, letting a webhook service answer each request before
 * the base viewer controller does. Request values come from the query for GET or from the form
 * otherwise, are flattened into a NameValueCollection and handed to the hook. A non-null hook
 * result is returned; otherwise the base Invoke runs. Exceptions are logged and turned into an
 * action result.
 */
using System;
using System.Collections.Specialized;
using System.Threading.Tasks;

using DevExpress.AspNetCore.Reporting.WebDocumentViewer;
using DevExpress.AspNetCore.Reporting.WebDocumentViewer.Native.Services;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using VALNOTEC.BELROTIX.Reports;
using VALNOTEC.BELROTIX.Reports.Web;
using VALNOTEC.BELROTIX.Reports.Web.Hooks;
using VALNOTEC.BELROTIX.Estimator.Reports.Authorization;
using DevExpress.AspNetCore.Reporting.Native;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Server.Controllers
{
    [Route("DXXRDV1")]
    public class CustomWebDocumentViewerController : WebDocumentViewerController
    {
        private readonly IReportWebHookService hookService;
        private readonly IRequestAuthorizationService authService;
        private readonly ILogger<WebDocumentViewerController> logger;

        public CustomWebDocumentViewerController(IWebDocumentViewerMvcControllerService controllerService, IReportWebHookService hookService, ILoggerFactory loggerFactory, IRequestAuthorizationService authService)
            : base(controllerService)
        {
            this.hookService = hookService ?? throw new ArgumentNullException(nameof(hookService));
            this.authService = authService ?? throw new ArgumentNullException(nameof(authService));
            logger = loggerFactory?.CreateLogger<WebDocumentViewerController>();
        }

        [Route("")]
        [HttpPost, HttpGet, HttpOptions]
        public override async Task<IActionResult> Invoke()
        {
            try
            {
                var collection = await GetRequestValueCollection(Request);
                var context = await hookService.ProcessHook(ReportWebHookType.WebDocumentViewer, collection);
                // A null result means the hook did not handle the request, so control falls
                // through to base.Invoke.
                var actionResult = context.GetResult();
                if (actionResult != null)
                {
                    return new ActionResultWrapper(actionResult);
                }

                return await base.Invoke();
            }
            catch (Exception ex)
            {
                // Catches failures from reading the request, from the hook and from the base
                // viewer alike, so the error becomes a response instead of propagating.
                logger.LogReportException(ex);

                var actionResult = ex.CreateResult();
                return new ActionResultWrapper(actionResult);
            }
        }

        internal static async Task<NameValueCollection> GetRequestValueCollection(HttpRequest request)
        {
            System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues>> sourceCollection = null;
            // The comparison is case-sensitive: only exactly "GET" reads the query string, and
            // POST and OPTIONS both read the form body.
            if (request.Method == "GET")
            {
                sourceCollection = request.Query;
            }
            else
            {
                var form = await request.ReadFormAsync();
                sourceCollection = form;
            }

            var collection = new NameValueCollection();
            foreach (var item in sourceCollection)
            {
                // Assigning through the indexer replaces any earlier value for the key, and a
                // multi-valued entry converts from StringValues to one comma-joined string, e.g.
                // a=1&a=2 gives "1,2".
                collection[item.Key] = item.Value;
            }
            return collection;
        }
    }
}
