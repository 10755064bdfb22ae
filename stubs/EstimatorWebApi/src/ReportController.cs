// Stands in for the report routes of the Estimator Web API (EstimatorFLEX), which is not in the repository: the
// /api/Report/* routes the reports server's Web API data source calls, with the query parameters it sends. A
// proposal that doesn't exist is answered 404, with the message as a JSON string.
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace VALNOTEC.BELROTIX.Estimator.WebApi
{
    [ApiController]
    [Route("api/Report")]
    public class ReportController : ControllerBase
    {
        private readonly ReportDataService data;

        public ReportController(ReportDataService data)
        {
            this.data = data ?? throw new ArgumentNullException(nameof(data));
        }

        [HttpGet("getAllProposals")]
        public async Task<IActionResult> GetAllProposals() =>
            Ok(await data.GetProposalsAsync());

        [HttpGet("getProposal/{id:guid}")]
        public Task<IActionResult> GetProposal(Guid id, bool includeTravelSettings) =>
            ForProposal(id, async () => await data.GetProposalAsync(id, includeTravelSettings));

        [HttpGet("getAllProposalPBS/{id:guid}")]
        public Task<IActionResult> GetAllProposalPBS(Guid id) =>
            ForProposal(id, async () => await data.GetPBSAsync(id));

        [HttpGet("getAllProposalTasks/{id:guid}")]
        public Task<IActionResult> GetAllProposalTasks(Guid id) =>
            ForProposal(id, async () => await data.GetTasksAsync(id));

        [HttpGet("getAllProposalResources/{id:guid}")]
        public Task<IActionResult> GetAllProposalResources(Guid id) =>
            ForProposal(id, async () => await data.GetResourcesAsync(id));

        // The data source joins the proposal id to this path without a slash.
        [HttpGet("getAllProposalResourcesEstimates{id:guid}")]
        public Task<IActionResult> GetAllProposalResourcesEstimates(Guid id) =>
            ForProposal(id, async () => await data.GetResourceEstimatesAsync(id));

        [HttpGet("getProposalEstimateData/{id:guid}")]
        public Task<IActionResult> GetProposalEstimateData(Guid id, DateTime? startDate, DateTime? endDate, bool includeEmpty) =>
            ForProposal(id, async () => await data.GetEstimateDataAsync(id, startDate, endDate, includeEmpty));

        [HttpGet("getProposalTravelEstimateData/{id:guid}")]
        public Task<IActionResult> GetProposalTravelEstimateData(Guid id, DateTime? startDate, DateTime? endDate) =>
            ForProposal(id, async () => await data.GetTravelEstimateDataAsync(id, startDate, endDate));

        [HttpGet("getDisclosureCostItems/{id:guid}")]
        public Task<IActionResult> GetDisclosureCostItems(Guid id) =>
            ForProposal(id, () => Task.FromResult<object>(data.GetDisclosureCostItems(id)));

        [HttpGet("getProposalResourceFields/{id:guid}")]
        public Task<IActionResult> GetProposalResourceFields(Guid id) =>
            ForProposal(id, async () => await data.GetResourceFieldsAsync(id));

        [HttpGet("getProposalSummaryText/{id:guid}")]
        public Task<IActionResult> GetProposalSummaryText(Guid id) =>
            ForProposal(id, async () => await data.GetSummaryTextAsync(id));

        [HttpGet("getTaskGroupingElements/{id:guid}")]
        public Task<IActionResult> GetTaskGroupingElements(Guid id) =>
            ForProposal(id, async () => await data.GetTaskGroupingElementsAsync(id));

        [HttpGet("getProposalTaskCustomFields/{id:guid}")]
        public Task<IActionResult> GetProposalTaskCustomFields(Guid id) =>
            ForProposal(id, async () => await data.GetTaskCustomFieldsAsync(id));

        private async Task<IActionResult> ForProposal(Guid id, Func<Task<object>> read)
        {
            if (!await data.ExistsAsync(id))
            {
                return new JsonResult("Proposal " + id + " not found.") { StatusCode = StatusCodes.Status404NotFound };
            }

            return Ok(await read());
        }
    }
}
