/*
 * Records a PBS rename as collaboration activity through the PBS handler base class hooks. The
 * renamed PBS comes directly from the event. The data keeps the current name, the previous name
 * and the proposal's PBSName label. The collaboration event pairs the source with the previous
 * name, so both old and new names are available downstream.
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
	public class OnProposalBreakdownStructureRenamed : Common.ProposalBreakdownStructureDomainEventHandlerBase<ProposalManagement.Model.DomainEvents.ProposalBreakdownStructureRenamed, Data.ProposalBreakdownStructureRenamedData>,
		IDomainEventHandler<ProposalManagement.Model.DomainEvents.ProposalBreakdownStructureRenamed>
	{
		public OnProposalBreakdownStructureRenamed(IServiceProvider provider) : base(provider)
		{
		}

		/// <summary>
		/// The event already carries the renamed PBS, so it is returned without a lookup.
		/// </summary>
		protected override Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureRenamed @event) => Task.FromResult(@event.PBS);
		protected override async Task<Data.ProposalBreakdownStructureRenamedData> GetData(ProposalBreakdownStructure source, Estimator.Domain.ProposalManagement.Model.Proposal container, ProposalBreakdownStructureRenamed @event)
		{
			var generalInfo = await GetProposalGeneralInfoAsync(container.Id);

			return new Data.ProposalBreakdownStructureRenamedData()
			{
				PBS = @event.PBS.Name.Value,
				Previous = @event.Previous.Value,
				PBSName = generalInfo.PBSName.Value
			};
		}
		/// <summary>
		/// Takes the source from args but the previous name from the event itself.
		/// </summary>
		protected override Dom.CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args) =>
			new Dom.ProposalBreakdownStructureActivityRenamed(args.Source, args.Event.Previous, args.User.Name, args.EventInfo, args.Proposal);
	}
}
