/*
 * Turns a follower-removed event on a PBS activity feed into collaboration output through the PBS
 * handler base class hooks. The PBS is resolved from the feed's source, and the activity is the
 * feed carried on the event. The data records the PBS name, the follower's user value and the
 * follower's name. The collaboration event is built from the removed follower and the shared args.
 */
using Common = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using Data = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
	public class OnProposalBreakdownStructureFollowerRemoved : Common.ProposalBreakdownStructureDomainEventHandlerBase<DomainEvents.ProposalBreakdownStructureFollowerRemoved, Data.ProposalBreakdownStructureFollowerRemovedData>,
		IDomainEventHandler<DomainEvents.ProposalBreakdownStructureFollowerRemoved>
	{
		public OnProposalBreakdownStructureFollowerRemoved(IServiceProvider provider) : base(provider)
		{
		}

		/// <summary>
		/// Only the feed's Source is on the event, so the PBS is loaded through the base lookup
		/// helper.
		/// </summary>
		protected override async Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureFollowerRemoved @event) => await GetProposalBreakdownStructureAsync(@event.ActivityFeed.Source);
		/// <summary>
		/// Reuses the feed already attached to the event instead of querying for it.
		/// </summary>
		protected override Task<ProposalBreakdownStructureActivityFeed> GetActivityAsync(ProposalBreakdownStructure source, ProposalBreakdownStructureFollowerRemoved @event) => Task.FromResult(@event.ActivityFeed);
		/// <summary>
		/// Unlike the follower-added handler, Name is assigned Follower.Name itself rather than its
		/// Value.
		/// </summary>
		protected override Task<Data.ProposalBreakdownStructureFollowerRemovedData> GetData(ProposalBreakdownStructure source, Estimator.Domain.ProposalManagement.Model.Proposal container, ProposalBreakdownStructureFollowerRemoved @event) => Task.FromResult(new Data.ProposalBreakdownStructureFollowerRemovedData()
		{
			PBS = source.Name.Value,
            Follower = @event.Follower.User.Value,
			Name = @event.Follower.Name
		});

        /// <summary>
        /// Passes the removed Follower with the source, acting user's name, event info and proposal
        /// from args.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args) =>
            new DomainEvents.ProposalBreakdownStructureActivityFollowerRemoved(args.Event.Follower, args.Source, args.User.Name, args.EventInfo, args.Proposal);
    }
}
