/*
 * Creates many PBS elements for the given Proposal from an array of
 * CreateInnerBatchPBSElementData, and returns a BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateBatchProposalBreakdownStructuresService
	{
		Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchPBSElementData[] info, Proposal proposal);
	}
}
