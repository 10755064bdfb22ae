/*
 * Proposal-scoped Task event that also carries the DurationAdjustment applied. The constructor
 * requires the adjustment after the base constructor has run.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class TaskActivityDurationChanged : ProposalCollaborationEvent<Task, TaskEventInfo>
	{
		public TaskActivityDurationChanged(Task task, DurationAdjustment adjustment,
										   StandardName userName, TaskEventInfo eventInfo,
									       Proposal proposal)
			: base(task, userName, eventInfo, proposal)
		{
			// A null adjustment throws here, so the Adjustment property is never null once
			// construction succeeds.
			if (adjustment == null) throw new ArgumentNullException("adjustment");

			Adjustment = adjustment;
		}

		public DurationAdjustment Adjustment { get; private set; }
	}
}
