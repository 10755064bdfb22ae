/*
 * Deletes one value, identified by EntityId, from a LocalResourceCustomField definition. Task is
 * aliased to the threading type, so it cannot resolve to Model.Task.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface IDeleteLocalResourceCustomFieldValueService
	{
		Task DeleteValueAsync(LocalResourceCustomField definition, EntityId valueId);
	}
}
