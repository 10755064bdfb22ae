using System;
using System.Threading.Tasks;

using DevExpress.AspNetCore.Reporting.ReportDesigner.Native.Services;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using VALNOTEC.BELROTIX.Reports;
using VALNOTEC.BELROTIX.Reports.Web;
using VALNOTEC.BELROTIX.Reports.Web.Hooks;
using DevExpress.AspNetCore.Reporting.Native;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Server.Controllers
{
    [Route("DXXRD")]
    public class CustomReportDesignerController : DevExpress.AspNetCore.Reporting.ReportDesigner.ReportDesignerController
    {
        private readonly IReportWebHookService hookService;
        private readonly ILogger<CustomReportDesignerController> logger;

        public CustomReportDesignerController(IReportDesignerMvcControllerService controllerService, IReportWebHookService hookService, ILoggerFactory loggerFactory)
            : base(controllerService)
        {
            this.hookService = hookService ?? throw new ArgumentNullException(nameof(hookService));
            logger = loggerFactory?.CreateLogger<CustomReportDesignerController>();
        }

        [Route("")]
        [HttpPost, HttpGet, HttpOptions]
        public override async Task<IActionResult> Invoke()
        {
            try
            {
                var collection = await CustomWebDocumentViewerController.GetRequestValueCollection(Request);
                var context = await hookService.ProcessHook(ReportWebHookType.ReportDesigner, collection);
                var actionResult = context.GetResult();
                if (actionResult != null)
                {
                    return new ActionResultWrapper(actionResult);
                }

                return await base.Invoke();
            }
            catch (Exception ex)
            {
                logger.LogReportException(ex);

                var actionResult = ex.CreateResult();
                return new ActionResultWrapper(actionResult);
            }
        }
    }
}
