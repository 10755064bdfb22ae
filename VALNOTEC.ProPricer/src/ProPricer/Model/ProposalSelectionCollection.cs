/*
 * Proposal selection collection for a workspace; behaviour is inherited from the generic Selection
 * base, and the private constructor prevents outside construction.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model
{
	public sealed class ProposalSelectionCollection : Selection<Workspace, ProposalSelectionCollection, ProposalSelection, SelectionData, SelectionDataBuffer>.BMCollection
	{
		private ProposalSelectionCollection()
		{
		}
	}
}
