/*
 * Event for a finished resource-changes run on a proposal, carrying the ResourceChangesReport and
 * resulting WhatIfStatus; it mirrors the flex shift completion event with a different report type.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityResourceChangesCompleted : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityResourceChangesCompleted(Proposal proposal, ResourceChangesReport report, WhatIfStatus status, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// Only the report is null-checked; status is stored as given.
			if (report == null) { throw new ArgumentNullException("report"); }
			Report = report;
			Status = status;
		}

		public ResourceChangesReport Report { get; private set; }
		public WhatIfStatus Status { get; private set; }
	}
}
