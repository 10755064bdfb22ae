using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    /// <summary>
    /// The texts of the sample proposal: one per breakdown item, with the item's SOW and BOE.
    /// </summary>
    [DataLoaderName("SummaryText")]
    public class SummaryTextInMemoryDataLoader : EstimatorDataLoader<IEnumerable<SummaryText>>
    {
        protected override async Task<IEnumerable<SummaryText>> GetDataCore(EstimatorDataRuntimeContext context)
        {
            var pbsData = await LoadData<IEnumerable<ProposalBreakdownStructure>, ProposalBreakdownStructureInMemoryDataLoader>(context);
            return pbsData.Select(p => new SummaryText
            {
                Id = p.Id,
                ParentId = p.ParentId,
                ProposalId = p.ProposalId,
                Name = p.Name,
                Description = p.Description,
                SOW = p.SOW,
                BOE = p.BOE
            }).ToList();
        }
    }
}
