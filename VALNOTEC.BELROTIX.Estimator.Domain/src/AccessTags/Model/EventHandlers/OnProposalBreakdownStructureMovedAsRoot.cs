/*
 * When a breakdown structure node is moved to the top level of a proposal that has tags, this
 * re-parents its access-tag component under the proposal's component. The node's tags come from
 * its master when it has none, and the user must hold at least one of them or
 * UserCantAssignTagsException is thrown. The tags are cleared when they match the proposal
 * component's tags, then the updated component is saved and returned.
 */
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model.EventHandlers
{
    public sealed class OnProposalBreakdownStructureMovedAsRoot : IDomainEventHandler<ProposalBreakdownStructureMovedAsRoot>
    {
        readonly IServiceProvider provider;

        public OnProposalBreakdownStructureMovedAsRoot(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureMovedAsRoot @event, IDomainContext context)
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
                var pbsComponent = await componentRepository.FindBySourceAsync(@event.PBS.Id, ComponentType.PBS);
                // Copying the master's tags lets the access check and comparison use the tags that
                // currently apply. They remain on the component unless cleared below.
                if (pbsComponent.Tags.Count() == 0)
                {
                    var master = await componentRepository.GetPBSMaster(@event.PBS.Proposal, @event.PBS.Id);
                    foreach (var tag in master.Tags)
                    {
                        pbsComponent.Add(tag.Tag);
                    }
                }

                if (!taggableUser.HasAny(pbsComponent.Tags.Select(t => t.Tag)))
                {
                    throw new UserCantAssignTagsException();
                }
                // The proposal component becomes the new container and the reference for the tag
                // comparison.
                var root = await componentRepository.FindBySourceAsync(@event.PBS.Proposal, ComponentType.Proposal);

                // Example: node tags {A} and proposal tags {A} clear the node's own tags, so it
                // inherits from the proposal.
                if (root.HasSameTags(pbsComponent.Tags))
                {
                    pbsComponent.Clear();
                }
                pbsComponent.UpdateContainer(root.Id);
                componentRepository.Update(pbsComponent);

                return new DomainEventResponse(pbsComponent);
            }
            return DomainEventResponse.Empty;
        }
    }
}
