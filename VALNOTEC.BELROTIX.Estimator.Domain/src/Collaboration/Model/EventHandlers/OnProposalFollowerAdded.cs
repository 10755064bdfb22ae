/*
 * Records a follower being added to a proposal's activity feed as a proposal activity. Unlike the
 * comment handlers, the event carries the activity feed itself. The proposal is loaded from the
 * feed's Source, and the feed is also returned as is from the activity hook. The payload stores
 * the proposal name and version with the follower's user value and name. The collaboration event
 * wraps the follower entity with the proposal and acting user.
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
    /// Proposal Follower added event handler
    /// </summary>
    public sealed class OnProposalFollowerAdded : ProposalDomainEventHandlerBase<ProposalFollowerAdded, ProposalFollowerAddedData>, IDomainEventHandler<ProposalFollowerAdded>
    {
        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}(IServiceProvider)" />
        public OnProposalFollowerAdded(global::System.IServiceProvider provider) : base(provider) { }

        /// <summary>
        /// Loads the proposal by the reference held in the feed's Source, awaiting the base
        /// GetProposalAsync rather than going through the feed lookup.
        /// </summary>
        protected override async Task<Proposal> GetSourceAsync(ProposalFollowerAdded @event)
        {
            return await GetProposalAsync(@event.ActivityFeed.Source);
        }

        /// <summary>
        /// Returns the feed carried on the event instead of looking it up again; the source
        /// parameter is not used.
        /// </summary>
        protected override Task<ProposalActivityFeed> GetActivityAsync(Proposal source, ProposalFollowerAdded @event)
        {
            return Task.FromResult(@event.ActivityFeed);
        }

        /// <summary>
        /// Reads the proposal name from source but the follower details from the event, keeping the
        /// follower's user and name as raw values.
        /// </summary>
        protected override Task<ProposalFollowerAddedData> GetData(Proposal source, ProposalFollowerAdded @event)
        {
            return Task.FromResult(new ProposalFollowerAddedData
            {
                Proposal = new ProposalNameData { Name = source.Name.Name, Version = source.Name.Version },
                Follower = @event.Follower.User.Value,
                Name = @event.Follower.Name.Value
            });
        }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetCollaborationEvent" />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The follower entity goes to the activity whole, while the payload keeps only its
            // values.
            return new ProposalActivityFollowerAdded(args.Event.Follower, args.Proposal, args.User.Name, args.EventInfo);
        }
    }
}
