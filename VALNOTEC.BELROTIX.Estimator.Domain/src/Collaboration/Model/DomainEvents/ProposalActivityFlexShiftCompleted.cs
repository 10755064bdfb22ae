/*
 * Event reporting that a flex shift run finished for a proposal, holding its FlexShiftReport and
 * the WhatIfStatus it ended in, with the proposal as both subject and last base argument.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityFlexShiftCompleted : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityFlexShiftCompleted(Proposal proposal, FlexShiftReport report, WhatIfStatus status, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// The throw expression rejects a null report before assigning it; status is stored
			// without any check.
			Report = report ?? throw new ArgumentNullException(nameof(report));
			Status = status;
		}

		public FlexShiftReport Report { get; private set; }
		public WhatIfStatus Status { get; private set; }
	}
}
