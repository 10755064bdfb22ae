using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    /// <summary>
    /// The disclosure levels of the sample proposal: cost, direct cost and total price.
    /// </summary>
    [DataLoaderName("DisclosureCostList")]
    public class DisclosureCostListInMemoryDataLoader : EstimatorDataLoader<IEnumerable<ProposalDisclosureCostItem>>
    {
        protected override Task<IEnumerable<ProposalDisclosureCostItem>> GetDataCore(EstimatorDataRuntimeContext context)
        {
            var list = new List<ProposalDisclosureCostItem>
            {
                new ProposalDisclosureCostItem { ProposalId = Data.ProposalId, Level = (int)DisclosureFormatLevel.Input, Display = "Cost" },
                new ProposalDisclosureCostItem { ProposalId = Data.ProposalId, Level = (int)DisclosureFormatLevel.DirectCost, Display = "Direct Cost" },
                new ProposalDisclosureCostItem { ProposalId = Data.ProposalId, Level = (int)DisclosureFormatLevel.TotalPrice, Display = "Total Price" }
            };

            return System.Threading.Tasks.Task.FromResult(list.AsEnumerable());
        }
    }
}
