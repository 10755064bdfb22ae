/*
 * Records a PBS move under a new parent as collaboration activity through the PBS handler base
 * class hooks. The moved PBS is taken straight from the event with no lookup. The data holds the
 * moved item's name, the parent's name and the proposal's PBSName label from its general info. The
 * collaboration event is built from the moved PBS and its parent.
 */
using Common = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using Data = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using Dom = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
	public class OnProposalBreakdownStructureMoved : Common.ProposalBreakdownStructureDomainEventHandlerBase<ProposalManagement.Model.DomainEvents.ProposalBreakdownStructureMoved, Data.ProposalBreakdownStructureMovedData>,
		IDomainEventHandler<ProposalManagement.Model.DomainEvents.ProposalBreakdownStructureMoved>
	{
		public OnProposalBreakdownStructureMoved(IServiceProvider provider) : base(provider)
		{
		}

		/// <summary>
		/// The event already holds the PBS object, so it is wrapped in a completed task instead of
		/// being reloaded.
		/// </summary>
		protected override Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureMoved @event) => Task.FromResult(@event.PBS);
		protected override async Task<Data.ProposalBreakdownStructureMovedData> GetData(ProposalBreakdownStructure source, Estimator.Domain.ProposalManagement.Model.Proposal container, ProposalBreakdownStructureMoved @event)
		{
			// Fetches the proposal's general info by the container id only to read its PBSName.
			var generalInfo = await GetProposalGeneralInfoAsync(container.Id);

			return new Data.ProposalBreakdownStructureMovedData()
			{
				PBS = @event.PBS.Name.Value,
				Parent = @event.Parent.Name.Value,
				PBSName = generalInfo.PBSName.Value
			};
		}
		/// <summary>
		/// Passes both the moved PBS and its Parent so the activity can name where the item went.
		/// </summary>
		protected override Dom.CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args) =>
			new Dom.ProposalBreakdownStructureActivityMoved(args.Event.PBS, args.Event.Parent, args.User.Name, args.EventInfo, args.Proposal);
	}
}
