/*
 * Deletes several values by id from the custom resource field definition with the given id, and
 * returns a BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface IDeleteMultipleCustomResourceFieldValueService
	{
		Task<BatchDomainResult> DeleteAsync(EntityId definitionId, EntityId[] values);
	}
}
