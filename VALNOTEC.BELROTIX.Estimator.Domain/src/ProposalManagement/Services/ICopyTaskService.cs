/*
 * Copies a Model.Task into a target PBS and proposal with a new id, name and description,
 * attaching the given TaskCustomFieldValues. copyEstimates controls whether estimates are carried
 * over.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
	public interface ICopyTaskService
	{
		Task<Model.Task> CopyAsync(Model.Task sourceTask, ProposalBreakdownStructure targetPBS, Proposal targetProposal, EntityId targetId, StandardName targetName, string description, IEnumerable<TaskCustomFieldValue> values, bool copyEstimates);
	}
}
