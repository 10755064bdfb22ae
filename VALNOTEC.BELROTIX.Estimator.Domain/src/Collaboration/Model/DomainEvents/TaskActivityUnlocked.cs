/*
 * Proposal-scoped Task event with no members of its own. Its four arguments go unchanged to the
 * base constructor.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class TaskActivityUnlocked : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityUnlocked(Task task, StandardName userName, TaskEventInfo eventInfo, Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
		}
	}
}
