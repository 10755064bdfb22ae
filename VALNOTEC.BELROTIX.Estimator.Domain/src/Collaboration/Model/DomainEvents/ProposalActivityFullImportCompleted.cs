/*
 * Event for a completed full import into a proposal, carrying the ImportReport; it has the same
 * shape as the plain import-completed event but is a distinct type.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
	public class ProposalActivityFullImportCompleted : ProposalCollaborationEvent<Proposal, ProposalEventInfo>
	{
		public ProposalActivityFullImportCompleted(Proposal proposal, ImportReport report, StandardName userName, ProposalEventInfo eventInfo)
			: base(proposal, userName, eventInfo, proposal)
		{
			// A null report throws ArgumentNullException before the property is assigned.
			Report = report ?? throw new ArgumentNullException(nameof(report));
		}

		public ImportReport Report { get; private set; }
	}
}
