/*
 * Creates two kinds of task custom field definitions for a proposal. Text definitions take a sort
 * order and date definitions do not. Both take an explicit id, a name and a required flag.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICreateTaskCustomFieldService
	{
		Task<TaskCustomFieldDefinition> CreateTextDefinitionAsync(EntityId id, EntityId proposal, TaskCustomFieldName name, TaskCustomFieldSortOrder sortOrder, bool required);
		Task<TaskCustomFieldDefinition> CreateDateDefinitionAsync(EntityId id, EntityId proposal, TaskCustomFieldName name, bool required);
	}
}
