/*
 * Sends the same request as ProposalDataLoader under its own loader name, except that the query
 * carries IncludeTravelSettings=True.
 */
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    [DataLoaderName("ProposalTravel")]
    public class ProposalTravelDataLoader : ProposalDataLoader
    {
        protected override bool IncludeTravelSettings => true;
    }
}
