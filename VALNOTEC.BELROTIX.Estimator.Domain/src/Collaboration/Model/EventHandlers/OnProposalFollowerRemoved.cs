/*
 * Records a follower being removed from a proposal's activity feed, mirroring the follower-added
 * handler. The event carries the activity feed. The proposal is loaded from that feed's Source,
 * and the same feed is returned from the activity hook without another lookup. The payload keeps
 * the proposal name and version plus the removed follower's user value and name. The collaboration
 * event wraps the follower entity with the proposal, the acting user's name and the event info.
 */
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// Proposal Follower removed event handler
    /// </summary>
    public sealed class OnProposalFollowerRemoved : ProposalDomainEventHandlerBase<ProposalFollowerRemoved, ProposalFollowerRemovedData>, IDomainEventHandler<ProposalFollowerRemoved>
    {
        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}(IServiceProvider)" />
        public OnProposalFollowerRemoved(global::System.IServiceProvider provider) : base(provider) { }

        /// <summary>
        /// The removal event has no proposal, so it is loaded from the reference in
        /// ActivityFeed.Source through the base GetProposalAsync.
        /// </summary>
        protected override async Task<Proposal> GetSourceAsync(ProposalFollowerRemoved @event)
        {
            return await GetProposalAsync(@event.ActivityFeed.Source);
        }

        /// <summary>
        /// The feed on the event is handed back directly in a completed task; source is ignored.
        /// </summary>
        protected override Task<ProposalActivityFeed> GetActivityAsync(Proposal source, ProposalFollowerRemoved @event)
        {
            return Task.FromResult(@event.ActivityFeed);
        }

        /// <summary>
        /// The proposal name and version come from source, while the follower user and name come
        /// from the event as raw values.
        /// </summary>
        protected override Task<ProposalFollowerRemovedData> GetData(Proposal source, ProposalFollowerRemoved @event)
        {
            return Task.FromResult(new ProposalFollowerRemovedData
            {
                Proposal = new ProposalNameData { Name = source.Name.Name, Version = source.Name.Version },
                Follower = @event.Follower.User.Value,
                Name = @event.Follower.Name.Value
            });
        }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetCollaborationEvent" />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The removed follower entity is passed whole, with the proposal taken from args.
            return new ProposalActivityFollowerRemoved(args.Event.Follower, args.Proposal, args.User.Name, args.EventInfo);
        }
    }
}
