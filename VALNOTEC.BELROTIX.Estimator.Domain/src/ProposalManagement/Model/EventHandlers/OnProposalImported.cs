namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    using System;
    using System.Threading.Tasks;
    using Collaboration.Model;
    using Collaboration.Model.Common;
    using Context;
    using DomainEvents;
    using SharedKernel;
    using SharedKernel.Events;
    using SharedKernel.ValueObjects;

    /// <summary>
    /// Defines the <see cref="OnProposalImported" />
    /// </summary>
    public sealed class OnProposalImported : DomainEventHandlerBase, IDomainEventHandler<ProposalImported>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OnProposalImported"/> class.
        /// </summary>
        /// <param name="provider">The provider<see cref="IServiceProvider"/></param>
        public OnProposalImported(IServiceProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// The HandleAsync
        /// </summary>
        /// <param name="event">The event<see cref="ProposalImported"/></param>
        /// <param name="context">The context<see cref="IDomainContext"/></param>
        /// <returns>The <see cref="Task{DomainEventResponse}"/></returns>
        public Task<DomainEventResponse> HandleAsync(ProposalImported @event, IDomainContext context)
        {
            // The importing user becomes the first follower of the new activity feed.
            var user = context.GetDomainContext().User;

            var activityFeedRepository = Provider.GetService<IProposalActivityRepository>();

            // Import is used instead of Create, so the feed starts in its imported form for the
            // proposal's id.
            var proposalActivityFeed = ProposalActivityFeed.Factory.Import(
                EntityId.NextId(),
                @event.Proposal.Id,
                new Follower(user.Id, user.Name));

            activityFeedRepository.Create(proposalActivityFeed);

            // Nothing is awaited here, so the finished response is wrapped in a completed task.
            return Task.FromResult(GetResponse(proposalActivityFeed));
        }
    }
}
