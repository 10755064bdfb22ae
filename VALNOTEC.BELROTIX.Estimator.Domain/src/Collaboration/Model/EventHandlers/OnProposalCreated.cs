/*
 * Opens a proposal activity feed when a proposal is created and saves it through the proposal
 * activity repository. The feed's only initial follower is the user taken from the domain context.
 * The handler's response carries the new feed.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnProposalCreated : DomainEventHandlerBase, IDomainEventHandler<ProposalCreated>
    {
        public OnProposalCreated(IServiceProvider provider)
            : base(provider)
        {
        }

        public Task<DomainEventResponse> HandleAsync(ProposalCreated @event, IDomainContext context)
        {
            var domainContext = context.GetDomainContext();
            var currentUser = domainContext.User;
            var activityFeedRepository = Provider.GetService<IProposalActivityRepository>();

            // The feed gets a freshly generated id, so handling the same event twice would create
            // a second feed rather than reuse one.
            var activityFeed = ProposalActivityFeed.Factory.Create(
                    EntityId.NextId(),
                    @event.Proposal,
                    new[] { new Follower(currentUser.Id, currentUser.Name) }
                );

            activityFeedRepository.Create(activityFeed);

            // Nothing is awaited, so the response is returned as an already completed task.
            return Task.FromResult(GetResponse(activityFeed));
        }
    }
}
