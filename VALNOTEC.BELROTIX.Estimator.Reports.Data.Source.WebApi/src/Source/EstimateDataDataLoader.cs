/*
 * Loads per-resource estimate data for one proposal, narrowed by the report's StartDate, EndDate
 * and ShowEmpty parameters. WebApiClient turns these into a query string placed after the proposal
 * id.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("EstimateData")]
    public class EstimateDataDataLoader : WebApiDataLoader<IEnumerable<ProposalResourceEstimateData>>
    {
        protected override string Path => "/api/Report/getProposalEstimateData/";

        protected override object GetRequest(EstimatorDataRuntimeContext context)
        {
            var startDate = context.GetParameter<DateRuntimeReportParameter>("StartDate").Value;
            var endDate = context.GetParameter<DateRuntimeReportParameter>("EndDate").Value;
            var emptyResources = context.GetParameter<BoolRuntimeReportParameter>("ShowEmpty").Value;
            
            // Null dates are left out of the query. IncludeEmpty is a bool and is always sent; for
            // example, no dates with ShowEmpty false give ?IncludeEmpty=False.
            return new ProposalEstimateDataRequest {StartDate = startDate, EndDate = endDate, IncludeEmpty = emptyResources};
        }

        protected override string GetParameter(EstimatorDataRuntimeContext context)
        {
            return context.GetProposalId().ToString();
        }
    }

    /// <summary>
    /// Its public readable properties become query parameters under their own names, so renaming
    /// one changes the request sent.
    /// </summary>
    public sealed class ProposalEstimateDataRequest
    {
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IncludeEmpty { get; set; }
    }
}
