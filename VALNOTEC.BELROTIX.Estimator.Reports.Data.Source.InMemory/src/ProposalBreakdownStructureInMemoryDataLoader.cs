/*
 * Produces the fixed ten-node breakdown structure from the shared sample values, with no real
 * asynchronous work. Nodes are added depth first, so each parent comes before its children in the
 * returned sequence. The two top-level nodes have a null parent, and every node carries the same
 * proposal id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Source
{
    /// <summary>
    /// nameof makes the loader name the model type name, ProposalBreakdownStructure.
    /// </summary>
    [DataLoaderName(nameof(ProposalBreakdownStructure))]
    public class ProposalBreakdownStructureInMemoryDataLoader : EstimatorDataLoader<IEnumerable<ProposalBreakdownStructure>>
    {
        protected override Task<IEnumerable<ProposalBreakdownStructure>> GetDataCore(EstimatorDataRuntimeContext context)
        {
            List<ProposalBreakdownStructure> result = new List<ProposalBreakdownStructure>();

            // Tree built here: 1 holds 1.1 and 1.2; 1.1 holds 1.1.1 and 1.1.2; 1.2 holds 1.2.1 and
            // 1.2.2; 2 holds 2.1, which holds 2.1.1.
            Add(result, Data.PBS1Id, null, Data.ProposalId, Data.PBS1Name, Data.PBS1description, Data.PBS1SupportsEstimates, Data.PBS1SOW);
            Add(result, Data.PBS11Id, Data.PBS1Id, Data.ProposalId, Data.PBS11Name, Data.PBS11description, Data.PBS11SupportsEstimates);
            Add(result, Data.PBS111Id, Data.PBS11Id, Data.ProposalId, Data.PBS111Name, Data.PBS111description, Data.PBS111SupportsEstimates, Data.PBS111SOW);
            Add(result, Data.PBS112Id, Data.PBS11Id, Data.ProposalId, Data.PBS112Name, Data.PBS112description, Data.PBS112SupportsEstimates);
            Add(result, Data.PBS12Id, Data.PBS1Id, Data.ProposalId, Data.PBS12Name, Data.PBS12description, Data.PBS12SupportsEstimates);
            Add(result, Data.PBS121Id, Data.PBS12Id, Data.ProposalId, Data.PBS121Name, Data.PBS121description, Data.PBS121SupportsEstimates);
            Add(result, Data.PBS122Id, Data.PBS12Id, Data.ProposalId, Data.PBS122Name, Data.PBS122description, Data.PBS122SupportsEstimates);
            Add(result, Data.PBS2Id, null, Data.ProposalId, Data.PBS2Name, Data.PBS2description, Data.PBS2SupportsEstimates);
            Add(result, Data.PBS21Id, Data.PBS2Id, Data.ProposalId, Data.PBS21Name, Data.PBS21description, Data.PBS21SupportsEstimates);
            Add(result, Data.PBS211Id, Data.PBS21Id, Data.ProposalId, Data.PBS211Name, Data.PBS211description, Data.PBS211SupportsEstimates);

            // FromResult returns an already completed task, so callers awaiting it continue at
            // once.
            return System.Threading.Tasks.Task.FromResult(result.AsEnumerable());
        }

        /// <summary>
        /// sow defaults to null, so only the two calls that pass a SOW string produce a node with
        /// one.
        /// </summary>
        private void Add(List<ProposalBreakdownStructure> list, System.Guid id, System.Guid? parent, System.Guid proposal, string name, string description, bool supportsEstimates, string sow = null)
        {
            var item = new ProposalBreakdownStructure
            {
                ProposalId = proposal,
                Id = id,
                Name = name,
                Description = description,
                SOW = sow,
                ParentId = parent
            };

            list.Add(item);
        }
    }
}
