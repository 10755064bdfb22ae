/*
 * Records a PBS being moved to the root level as collaboration activity through the PBS handler
 * base class hooks. The PBS comes directly from the event. The data holds its name plus the
 * proposal's PBSName label fetched from general info. It differs from the ordinary move handler in
 * that no parent appears in either the data or the collaboration event.
 */
using Common = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using Data = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using Dom = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
	public class OnProposalBreakdownStructureMovedAsRoot : Common.ProposalBreakdownStructureDomainEventHandlerBase<ProposalManagement.Model.DomainEvents.ProposalBreakdownStructureMovedAsRoot, Data.ProposalBreakdownStructureMovedAsRootData>,
		IDomainEventHandler<ProposalManagement.Model.DomainEvents.ProposalBreakdownStructureMovedAsRoot>
	{
		public OnProposalBreakdownStructureMovedAsRoot(IServiceProvider provider) : base(provider)
		{
		}

		/// <summary>
		/// Uses the PBS object carried on the event, wrapped in a completed task, with no
		/// repository lookup.
		/// </summary>
		protected override Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureMovedAsRoot @event) => Task.FromResult(@event.PBS);
		protected override async Task<Data.ProposalBreakdownStructureMovedAsRootData> GetData(ProposalBreakdownStructure source, Estimator.Domain.ProposalManagement.Model.Proposal container, ProposalBreakdownStructureMovedAsRoot @event)
		{
			// The container's id is used to look up general info, which supplies the PBSName
			// label.
			var generalInfo = await GetProposalGeneralInfoAsync(container.Id);

			return new Data.ProposalBreakdownStructureMovedAsRootData()
			{
				PBS = @event.PBS.Name.Value,
				PBSName = generalInfo.PBSName.Value
			};
		}
		/// <summary>
		/// Builds the moved-as-root activity from the event's PBS with args' user name, event info
		/// and proposal; no parent is passed.
		/// </summary>
		protected override Dom.CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args) =>
			new Dom.ProposalBreakdownStructureActivityMovedAsRoot(args.Event.PBS, args.User.Name, args.EventInfo, args.Proposal);
	}
}
