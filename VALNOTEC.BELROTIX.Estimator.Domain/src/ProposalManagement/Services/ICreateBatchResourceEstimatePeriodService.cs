/*
 * Creates period-based resource estimates in bulk for a proposal id, with a userId passed
 * alongside, and returns a BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateBatchResourceEstimatePeriodService
	{
		Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchResourceEstimatePeriodData[] estimates, EntityId proposal, EntityId userId);
	}
}
