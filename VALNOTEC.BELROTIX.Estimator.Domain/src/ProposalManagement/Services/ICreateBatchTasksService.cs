/*
 * Creates tasks in bulk for a Proposal, taking a hasPeriod flag from the caller, and returns the
 * outcome as a BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateBatchTasksService
	{
		Task<BatchDomainResult> CreateBatchAsync(CreateInnerBatchTaskData[] tasks, Proposal proposal, bool hasPeriod);
	}
}
