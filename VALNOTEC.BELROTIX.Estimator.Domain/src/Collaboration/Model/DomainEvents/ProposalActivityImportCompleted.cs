/*
 * Event for a finished import into a proposal, carrying its ImportReport alongside the proposal,
 * user and event info passed to the base.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityImportCompleted : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityImportCompleted(Proposal proposal, ImportReport report, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// A null report is refused here, so Report is never null on a constructed event.
			if (report == null) { throw new ArgumentNullException("report"); }
			Report = report;
		}

		public ImportReport Report { get; private set; }
	}
}
