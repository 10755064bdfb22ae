/*
 * When a breakdown structure node is created in a proposal that has tags, this creates the node's
 * access-tag component, limited to the tags the creating user shares with the component whose tags
 * apply. The container is the parent node's component, or the proposal's component for a root
 * node. UserCantAssignTagsException is thrown when the user has no tags or shares none with that
 * component. The new component is stored and returned, and untagged proposals yield an empty
 * response.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnProposalBreakdownStructureCreated : IDomainEventHandler<ProposalBreakdownStructureCreated>
    {
        readonly IServiceProvider provider;

        public OnProposalBreakdownStructureCreated(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureCreated @event, IDomainContext context)
        {
            var componentRepository = provider.GetService<ITaggableComponentRepository>();
            if (await componentRepository.HasTagsAsync(@event.PBS.Proposal))
            {
                var userRepository = provider.GetService<ITaggableUserRepository>();
                var taggableUser = await userRepository.FindBySourceAsync(context.UserId);
                if (taggableUser.Tags.Count() == 0)
                {
                    throw new UserCantAssignTagsException();
                }

                // A node with a null Parent is looked up as the Proposal component by proposal id.
                // Any other node is looked up as a PBS component by its parent's id.
                var type = @event.PBS.Parent == null ? ComponentType.Proposal : ComponentType.PBS;
                var containerId = @event.PBS.Parent == null ? @event.PBS.Proposal : @event.PBS.Parent;
                var container = await componentRepository.FindBySourceAsync(containerId, type);
                // The container is kept separately because the new component must sit under its
                // direct parent's component even when its tags come from another component.
                var masterComponent = container;

                // A container with no tags of its own falls back to the component GetPBSMaster
                // returns for the proposal and parent.
                if (!masterComponent.Tags.Any())
                {
                    masterComponent = await componentRepository.GetPBSMaster(@event.PBS.Proposal, @event.PBS.Parent);
                }
                // Example: master tags {A,B} and user tags {B,C} give assigned tags {B}.
                var assignedTags = masterComponent
                    .Tags.Intersect(taggableUser.Tags)
                    .ToList();

                if (assignedTags.Count == 0)
                {
                    throw new UserCantAssignTagsException();
                }
                // When the shared tags match the master's, the list is emptied so the new
                // component stores no tags of its own. Example: master {B} and user {B,C} give
                // {B}, which is then cleared.
                if (masterComponent.HasSameTags(assignedTags))
                {
                    assignedTags.Clear();
                }

                // The root is the proposal component, reused directly when the master already is
                // that component.
                TaggableComponent root;
                if (masterComponent.Type == ComponentType.Proposal)
                {
                    root = masterComponent;
                }
                else
                {
                    root = await componentRepository.FindBySourceAsync(@event.PBS.Proposal, ComponentType.Proposal);
                }

                var component = TaggableComponent.Factory
                                        .CreatePBS(
                        EntityId.NextId(),
                        @event.PBS.Id,
                        container.Id,
                        root.Id,
                        assignedTags
                    );

                // When the component has no tags of its own, the event carries the master's tags,
                // so it always reports the tags that apply.
                component.OnTaggableComponentCreated(@event.PBS.Proposal, 
                    component.Tags.Any() ? component.Tags : masterComponent.Tags);

                componentRepository.Create(component);

                return new DomainEventResponse(component);
            }
            return DomainEventResponse.Empty;
        }
    }
}
