/*
 * Mirrors the comment-created handler for deletions, overriding the same three hooks of
 * ProposalDomainEventHandlerBase. The proposal is found through the deleted comment's activity
 * feed. The payload stores the proposal name and version plus the comment's raw id value. The
 * collaboration event carries the comment entity, the proposal from the arguments, the acting
 * user's name and the event info.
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
    /// Proposal Comment deleted event handler
    /// </summary>
    public sealed class OnProposalCommentDeleted : ProposalDomainEventHandlerBase<ProposalCommentDeleted, ProposalCommentDeletedData>, IDomainEventHandler<ProposalCommentDeleted>
    {
        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}(IServiceProvider)" />
        public OnProposalCommentDeleted(global::System.IServiceProvider provider) : base(provider) { }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetSourceAsync{TEvent}" />
        protected override async Task<Proposal> GetSourceAsync(ProposalCommentDeleted @event)
        {
            // The deletion event holds no proposal of its own, so it is resolved by awaiting the
            // base lookup on the comment's ActivityFeed.
            return await GetProposalFromActivityAsync(@event.Comment.ActivityFeed);
        }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetData" />
        protected override Task<ProposalCommentDeletedData> GetData(Proposal source, ProposalCommentDeleted @event)
        {
            // Only the comment id value is kept, not the comment itself, so the payload does not
            // need the deleted entity.
            return Task.FromResult(new ProposalCommentDeletedData
            {
                Proposal = new ProposalNameData { Name = source.Name.Name, Version = source.Name.Version },
                Comment = @event.Comment.Id.Value
            });
        }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetCollaborationEvent" />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The deleted comment entity is passed whole to the activity, alongside args.Proposal.
            return new ProposalActivityCommentDeleted(args.Event.Comment, args.Proposal, args.User.Name, args.EventInfo);
        }
    }
}
