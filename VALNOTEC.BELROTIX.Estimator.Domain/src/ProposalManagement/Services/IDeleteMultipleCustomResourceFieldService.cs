/*
 * Deletes several custom resource field definitions of a proposal by id in one call, and returns a
 * BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface IDeleteMultipleCustomResourceFieldService
	{
		Task<BatchDomainResult> DeleteAsync(EntityId proposal, EntityId[] definitions);
	}
}
