/*
 * Gives a newly created proposal a tagged component holding the acting user's tags, but only when
 * that user has tags; otherwise nothing is created. The proposal component is stored first. For a
 * proposal made from a template, components for its elements and tasks follow in one batch, each
 * placed by looking up its parent's new component id.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnProposalCreated : IDomainEventHandler<ProposalCreated>
    {
        private readonly IServiceProvider provider;

        public OnProposalCreated(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalCreated @event, IDomainContext context)
        {
            var userSource = context.UserId;
            var taggableUserRepository = provider.GetService<ITaggableUserRepository>();
            if (await taggableUserRepository.HasTagsAsync(userSource))
            {
                var registeredUser = await taggableUserRepository.FindBySourceAsync(userSource);
                var repository = provider.GetService<ITaggableComponentRepository>();
                var taggableComponent = TaggableComponent.Factory.CreateProposal(EntityId.NextId(), @event.Proposal.Id, registeredUser.Tags);

                repository.Create(taggableComponent);

                // A proposal made from a template already holds the template's elements and tasks;
                // their records hold no tags of their own, so they take the proposal's.
                if (@event.FromTemplate)
                {
                    var elements = await provider.GetService<IProposalBreakdownStructureRepository>().FindAllAsync(@event.Proposal.Id);
                    // Every element gets a new id before any component is built, so a child can
                    // reference its parent's component whatever order the elements arrive in. For
                    // example, E1 at root and E2 under E1 get c1 and c2; E1 sits in the proposal
                    // component and E2 in c1. Duplicate element ids make ToDictionary throw.
                    var components = elements.ToDictionary(e => e.Id, e => EntityId.NextId());
                    var items = new List<TaggableComponent>(elements.Select(e => TaggableComponent.Factory.CreatePBS(components[e.Id], e.Id, e.Parent == null ? taggableComponent.Id : components[e.Parent], taggableComponent.Id)));
                    // Each task is placed in its element's component, so every task's element must
                    // be among those loaded above, or the dictionary lookup throws.
                    items.AddRange((await provider.GetService<ITaskRepository>().FindAllAsync(@event.Proposal.Id)).Select(t => TaggableComponent.Factory.CreateTask(EntityId.NextId(), t.Id, components[t.ProposalBreakdownStructure], taggableComponent.Id)));
                    repository.CreateBatch(items);
                }

                return new DomainEventResponse(taggableComponent);
            }

            return DomainEventResponse.Empty;
        }
    }
}
