/*
 * Loads travel estimate data for the selected proposal, filtered by the StartDate and EndDate
 * report parameters, which are sent as a query after the proposal id.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("TravelEstimateData")]
    public class TravelEstimateDataDataLoader : WebApiDataLoader<IEnumerable<ProposalTravelEstimateData>>
    {
        protected override string Path => "/api/Report/getProposalTravelEstimateData/";

        protected override object GetRequest(EstimatorDataRuntimeContext context)
        {
            var startDate = context.GetParameter<DateRuntimeReportParameter>("StartDate").Value;
            var endDate = context.GetParameter<DateRuntimeReportParameter>("EndDate").Value;

            // Reuses the estimate request class. IncludeEmpty keeps its default of false and,
            // being a bool, is still sent as IncludeEmpty=False.
            return new ProposalEstimateDataRequest { StartDate = startDate, EndDate = endDate};
        }

        protected override string GetParameter(EstimatorDataRuntimeContext context)
        {
            return context.GetProposalId().ToString();
        }
    }
}
