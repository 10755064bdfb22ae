/*
 * Creates many resource aliases for a Proposal from ResourceAliasBatchInfo items in one call, and
 * returns a BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateBatchResourceAliasService
	{
		Task<BatchDomainResult> CreateBatchAsync(ResourceAliasBatchInfo[] items, Proposal proposal);
	}
}
