/*
 * Loads one proposal by id and sends IncludeTravelSettings as a query value, which subclasses
 * switch by overriding the virtual property.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("Proposal")]
    public class ProposalDataLoader : WebApiDataLoader<Proposal>
    {
        protected override string Path => "/api/Report/getProposal/";

        protected override object GetRequest(EstimatorDataRuntimeContext context)
        {
            return new ProposalRequest {IncludeTravelSettings = IncludeTravelSettings};
        }

        /// <summary>
        /// False here, so the request ends in ?IncludeTravelSettings=False;
        /// ProposalTravelDataLoader reuses everything else and turns it true.
        /// </summary>
        protected virtual bool IncludeTravelSettings => false;

        protected override string GetParameter(EstimatorDataRuntimeContext context)
        {
            return context.GetProposalId().ToString();
        }
    }

    public sealed class ProposalRequest
    {
        public bool IncludeTravelSettings { get; set; }
    }
}
