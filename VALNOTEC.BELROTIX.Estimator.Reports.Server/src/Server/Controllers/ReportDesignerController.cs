/*
 * Serves the client-side report designer model: for a given report URL it gathers every data
 * schema the schema service offers and returns the generated designer model as JSON content.
 */
using System;

using Microsoft.AspNetCore.Mvc;
using DevExpress.XtraReports.Web.ReportDesigner;

using VALNOTEC.BELROTIX.Reports.Data;


namespace VALNOTEC.BELROTIX.Estimator.Reports.Server.Controllers
{
    public class ReportDesignerController : Controller
    {
        private readonly IReportDataSchemaService dataSchemaService;

        public ReportDesignerController(IReportDataSchemaService dataSchemaService)
        {
            // A missing schema service fails at construction rather than on the first request.
            this.dataSchemaService = dataSchemaService ?? throw new ArgumentNullException(nameof(dataSchemaService));
        }

        public ActionResult GetReportDesignerModel(string reportUrl)
        {
            var availableDataSources = dataSchemaService.GetAll();
            var model = new ReportDesignerClientSideModelGenerator().GetJsonModelScript(reportUrl, availableDataSources, "DXXRD", "DXXRDV", "DXXQB");
            return Content(model, "application/json");
        }
    }
}
