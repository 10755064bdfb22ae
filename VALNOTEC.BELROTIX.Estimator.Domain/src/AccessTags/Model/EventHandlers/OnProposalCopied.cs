/*
 * When a proposal that has tags is copied, raises the creation event on its existing proposal
 * component and returns that component; otherwise returns an empty response. No component is
 * created or stored here.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnProposalCopied : IDomainEventHandler<ProposalCopied>
    {
        private readonly IServiceProvider provider;

        public OnProposalCopied(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalCopied @event, IDomainContext context)
        {
            var repository = provider.GetService<ITaggableComponentRepository>();
            if (await repository.HasTagsAsync(@event.Proposal.Id))
            {
                var source = await repository.FindBySourceAsync(@event.Proposal.Id, ComponentType.Proposal);
                // The proposal component passes no parent source and no tags, unlike element and
                // task components, which pass their container's source and effective tags.
                source.OnTaggableComponentCreated(null, null);
                return new DomainEventResponse(source);
            }
            return DomainEventResponse.Empty;
        }
    }
}
