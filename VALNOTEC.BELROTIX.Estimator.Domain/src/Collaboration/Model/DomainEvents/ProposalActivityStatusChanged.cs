/*
 * Event for a proposal status change, carrying the prior ProposalStatus and the
 * ProposalGeneralInfo, with the proposal passed as both subject and last base argument.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public sealed class ProposalActivityStatusChanged : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityStatusChanged(ProposalGeneralInfo generalInfo, Proposal proposal, ProposalStatus previous, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// Only generalInfo is checked; previous is stored without a check, and the guard runs
			// before either assignment.
			if (generalInfo == null) { throw new ArgumentNullException("generalInfo"); }
			Previous = previous;
			GeneralInfo = generalInfo;
		}

		public ProposalGeneralInfo GeneralInfo { get; private set; }
		public ProposalStatus Previous { get; private set; }
	}
}
