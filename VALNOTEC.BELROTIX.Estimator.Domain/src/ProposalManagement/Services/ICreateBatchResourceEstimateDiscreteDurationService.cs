/*
 * Creates discrete-duration resource estimates in bulk for a proposal id, with a userId passed
 * alongside, and returns a BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateBatchResourceEstimateDiscreteDurationService
	{
		Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchResourceEstimateDiscreteDurationData[] estimates, EntityId proposal, EntityId userId);
	}
}
