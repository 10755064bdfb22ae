/*
 * When a breakdown structure node moves under another node in a proposal that has tags, this
 * re-parents the node's access-tag component. It fills the node's tags from its master when it has
 * none, and requires the user to hold at least one of them. It then compares them with the new
 * parent's applicable tags, clears them on a match, points the container at the target node's
 * component, and saves the update. Untagged proposals yield an empty response.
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
    public sealed class OnProposalBreakdownStructureMoved : IDomainEventHandler<ProposalBreakdownStructureMoved>
    {
        readonly IServiceProvider provider;

        public OnProposalBreakdownStructureMoved(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(ProposalBreakdownStructureMoved @event, IDomainContext context)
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
                // A component without its own tags gets the master's tags copied in, so the access
                // check and the comparison below work on the tags that apply. The copies stay
                // unless they are cleared below.
                if (pbsComponent.Tags.Count() == 0)
                {
                    var master = await componentRepository.GetPBSMaster(@event.PBS.Proposal, @event.PBS.Id);
                    foreach (var tag in master.Tags)
                    {
                        pbsComponent.Add(tag.Tag);
                    }
                }

                // The user must hold at least one of the node's tags to move it.
                if (!taggableUser.HasAny(pbsComponent.Tags.Select(t => t.Tag)))
                {
                    throw new UserCantAssignTagsException();
                }

                // targetPBS stays the new container, while parent may be replaced by the target's
                // master only for the tag comparison.
                var targetPBS = await componentRepository.FindBySourceAsync(@event.Parent.Id, ComponentType.PBS);
                var parent = targetPBS;
                if (parent.Tags.Count() == 0)
                {
                    parent = await componentRepository.GetPBSMaster(@event.Parent.Proposal, @event.Parent.Id);
                }

                // Example: node tags {A} and new parent tags {A} clear the node so it inherits
                // again. A new parent with {B} leaves {A} as the node's own tags.
                if (parent.HasSameTags(pbsComponent.Tags))
                {
                    pbsComponent.Clear();
                }

                pbsComponent.UpdateContainer(targetPBS.Id);
                componentRepository.Update(pbsComponent);

                return new DomainEventResponse(pbsComponent);
            }
            return DomainEventResponse.Empty;
        }
    }
}
