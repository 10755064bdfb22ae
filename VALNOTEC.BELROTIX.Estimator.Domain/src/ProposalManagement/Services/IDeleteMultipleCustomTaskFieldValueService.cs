/*
 * Deletes several values by id from a TaskCustomFieldDefinition. Unlike the resource variant, it
 * takes the definition object itself instead of its id, and returns a BatchDomainResult.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface IDeleteMultipleCustomTaskFieldValueService
	{
		Task<BatchDomainResult> DeleteAsync(TaskCustomFieldDefinition definition, EntityId[] values);
	}
}
