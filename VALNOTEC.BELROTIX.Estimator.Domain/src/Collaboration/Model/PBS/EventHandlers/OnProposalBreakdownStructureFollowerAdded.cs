/*
 * Turns a follower-added event on a PBS activity feed into collaboration output by overriding the
 * hooks of the PBS handler base class. The PBS is loaded from the feed's source, and the activity
 * is the feed the event already carries. The data records the PBS name, the follower's user value
 * and the follower's name value.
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
	public class OnProposalBreakdownStructureFollowerAdded : Common.ProposalBreakdownStructureDomainEventHandlerBase<DomainEvents.ProposalBreakdownStructureFollowerAdded, Data.ProposalBreakdownStructureFollowerAddedData>,
		IDomainEventHandler<DomainEvents.ProposalBreakdownStructureFollowerAdded>
	{
		public OnProposalBreakdownStructureFollowerAdded(IServiceProvider provider) : base(provider)
		{
		}

		/// <summary>
		/// The event supplies only the feed's Source, so the PBS is fetched through the base lookup
		/// helper.
		/// </summary>
		protected override async Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureFollowerAdded @event) => await GetProposalBreakdownStructureAsync(@event.ActivityFeed.Source);
		/// <summary>
		/// No lookup is needed here: the feed on the event is returned as an already completed
		/// task.
		/// </summary>
		protected override Task<ProposalBreakdownStructureActivityFeed> GetActivityAsync(ProposalBreakdownStructure source, ProposalBreakdownStructureFollowerAdded @event) => Task.FromResult(@event.ActivityFeed);
		protected override Task<Data.ProposalBreakdownStructureFollowerAddedData> GetData(ProposalBreakdownStructure source, Estimator.Domain.ProposalManagement.Model.Proposal container, ProposalBreakdownStructureFollowerAdded @event) => Task.FromResult(new Data.ProposalBreakdownStructureFollowerAddedData()
		{
			PBS = source.Name.Value,
            Follower = @event.Follower.User.Value,
			Name = @event.Follower.Name.Value
		});
        /// <summary>
        /// Builds the follower-added collaboration event from the event's Follower together with
        /// the source, acting user's name, event info and proposal gathered in args.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args) =>
            new DomainEvents.ProposalBreakdownStructureActivityFollowerAdded(args.Event.Follower, args.Source, args.User.Name, args.EventInfo, args.Proposal);

    }
}
