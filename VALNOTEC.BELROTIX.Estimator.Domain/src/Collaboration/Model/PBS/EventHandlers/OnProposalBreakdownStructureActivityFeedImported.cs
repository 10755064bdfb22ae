/*
 * Handles the domain event raised when a PBS activity feed is imported, producing the imported
 * variant of a PBS collaboration entry. Source and activity are returned directly from the event.
 * The payload holds the PBS name plus the proposal's PBSName from its general info.
 * GetCollaborationEvent wraps the event's PBS, the user's name, the event info and the proposal in
 * a ProposalBreakdownStructureActivityImported.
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
	public class OnProposalBreakdownStructureActivityFeedImported : ProposalBreakdownStructureDomainEventHandlerBase<ProposalBreakdownStructureActivityFeedImported, ProposalBreakdownStructureImportedData>, IDomainEventHandler<ProposalBreakdownStructureActivityFeedImported>
	{
		public OnProposalBreakdownStructureActivityFeedImported(IServiceProvider provider) : base(provider) { }

		protected override Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureActivityFeedImported @event)
		{
			return Task.FromResult(@event.PBS);
		}

		/// <summary>
		/// The source argument is not used; the feed comes from the event itself.
		/// </summary>
		protected override Task<ProposalBreakdownStructureActivityFeed> GetActivityAsync(ProposalBreakdownStructure source, ProposalBreakdownStructureActivityFeedImported @event)
		{
			return Task.FromResult(@event.ActivityFeed);
		}

		protected override async Task<ProposalBreakdownStructureImportedData> GetData(ProposalBreakdownStructure source, Proposal container, ProposalBreakdownStructureActivityFeedImported @event)
		{
			// A general-info lookup keyed by container.Id supplies the PBSName value for the
			// payload.
			var proposalGeneralInfo = await GetProposalGeneralInfoAsync(container.Id);

			return new ProposalBreakdownStructureImportedData
			{
				PBS = @event.PBS.Name.Value,
				PBSName = proposalGeneralInfo.PBSName.Value
			};
		}

		protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
		{
			return new ProposalBreakdownStructureActivityImported(args.Event.PBS, args.User.Name, args.EventInfo, args.Proposal);
		}
	}
}
