/*
 * Proposal-scoped collaboration event for a copied Task that keeps the task it was copied from in
 * FromTask. The new task goes to the base.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class TaskActivityCopied : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		
		public TaskActivityCopied(Task sorce,Task task, StandardName userName,
									TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			// sorce is not null-checked, so FromTask may be null.
			FromTask = sorce;
		}

		public Task FromTask { get; private set; }
	}
}
