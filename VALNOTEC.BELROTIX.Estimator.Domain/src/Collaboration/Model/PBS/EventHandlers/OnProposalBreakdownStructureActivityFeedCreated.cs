/*
 * Converts a domain event about a newly created PBS activity feed into a collaboration entry by
 * filling in the hooks of its base handler. The source PBS and the activity feed both come
 * straight from the event. The data payload pairs the structure's own name with the PBSName from
 * the proposal's general info. The collaboration event is built from the arguments passed in,
 * including the acting user's name.
 */
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
	public class OnProposalBreakdownStructureActivityFeedCreated : ProposalBreakdownStructureDomainEventHandlerBase<ProposalBreakdownStructureActivityFeedCreated, ProposalBreakdownStructureCreatedData>, IDomainEventHandler<ProposalBreakdownStructureActivityFeedCreated>
	{
		public OnProposalBreakdownStructureActivityFeedCreated(IServiceProvider provider) : base(provider) { }

		protected override Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureActivityFeedCreated @event)
		{
			// Wrapped with Task.FromResult because the event already carries the PBS, so no lookup
			// is awaited.
			return Task.FromResult(@event.PBS);
		}

		protected override Task<ProposalBreakdownStructureActivityFeed> GetActivityAsync(ProposalBreakdownStructure source, ProposalBreakdownStructureActivityFeedCreated @event)
		{
			return Task.FromResult(@event.ActivityFeed);
		}

		protected override async Task<ProposalBreakdownStructureCreatedData> GetData(ProposalBreakdownStructure source, Proposal container, ProposalBreakdownStructureActivityFeedCreated @event)
		{
			// The info is keyed by the container proposal's Id. The PBS field is the structure's
			// own name, while PBSName comes from this proposal-level info.
			var proposalGeneralInfo = await GetProposalGeneralInfoAsync(container.Id);

			return new ProposalBreakdownStructureCreatedData
			{
				PBS = @event.PBS.Name.Value,
				PBSName = proposalGeneralInfo.PBSName.Value
			};
		}

		protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
		{
			return new ProposalBreakdownStructureActivityCreated(args.Event.PBS, args.User.Name, args.EventInfo, args.Proposal);
		}
	}
}
