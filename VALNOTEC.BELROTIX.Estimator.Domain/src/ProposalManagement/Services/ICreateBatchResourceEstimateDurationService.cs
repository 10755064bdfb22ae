/*
 * Creates duration-based resource estimates in bulk for a proposal id, with a userId passed
 * alongside, and returns a BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateBatchResourceEstimateDurationService
	{
		Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchResourceEstimateDurationData[] estimates, EntityId proposal, EntityId userId);
	}
}
