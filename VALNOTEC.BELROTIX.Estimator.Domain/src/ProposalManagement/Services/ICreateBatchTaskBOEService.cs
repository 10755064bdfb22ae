/*
 * Creates task BOE items from an array of data and returns a ContentBatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateBatchTaskBOEService
	{
		Task<ContentBatchDomainResult> CreateBatchAsync(CreateInnerBatchTaskBOEData[] boeItems);
	}
}
