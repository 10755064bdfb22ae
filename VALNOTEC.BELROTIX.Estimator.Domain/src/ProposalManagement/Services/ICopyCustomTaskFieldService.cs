/*
 * Copies one TaskCustomFieldDefinition into a target proposal under a given name and byte
 * position, and returns the resulting definition asynchronously.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICopyCustomTaskFieldService
	{
		Task<TaskCustomFieldDefinition> Copy(TaskCustomFieldDefinition sourceField, EntityId targetProposal, string name, byte position);
	}
}
