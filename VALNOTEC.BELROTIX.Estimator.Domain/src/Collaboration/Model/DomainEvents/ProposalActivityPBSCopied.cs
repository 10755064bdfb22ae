/*
 * Event for a breakdown structure copied from another; the new structure is the base subject, the
 * owning proposal goes last, and the source structure is kept in FromPBS.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityPBSCopied : ProposalCollaborationEvent<ProposalBreakdownStructure, ProposalEventInfo>
	{
		public ProposalActivityPBSCopied(ProposalBreakdownStructure source, ProposalBreakdownStructure pbs, StandardName userName, ProposalEventInfo eventInfo, Proposal proposal)
			: base(pbs, userName, eventInfo, proposal)
		{
			// No null check: source is stored as passed.
			FromPBS = source;
		}

		public ProposalBreakdownStructure FromPBS { get; private set; }
	}
}
