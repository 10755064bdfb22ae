/*
 * Turns a comment-created event into a proposal activity by overriding three hooks of
 * ProposalDomainEventHandlerBase. The event does not carry a proposal, so the proposal is found
 * through the comment's activity feed. The stored payload names the proposal by name and version
 * and refers to the comment only by its raw id. The collaboration event instead carries the
 * comment entity itself, together with the proposal, user name and event info taken from the
 * arguments.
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
    /// Proposal Comment created event handler
    /// </summary>
    public sealed class OnProposalCommentCreated : ProposalDomainEventHandlerBase<ProposalCommentCreated, ProposalCommentCreatedData>, IDomainEventHandler<ProposalCommentCreated>
    {
        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}(IServiceProvider)" />
        public OnProposalCommentCreated(global::System.IServiceProvider provider) : base(provider) { }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetSourceAsync{TEvent}" />
        protected override async Task<Proposal> GetSourceAsync(ProposalCommentCreated @event)
        {
            // The comment reaches its proposal only through ActivityFeed, so the base lookup from
            // the feed is awaited instead of reading a proposal off the event.
            return await GetProposalFromActivityAsync(@event.Comment.ActivityFeed);
        }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetData" />
        protected override Task<ProposalCommentCreatedData> GetData(Proposal source, ProposalCommentCreated @event)
        {
            // Nothing here is asynchronous, so the finished payload is wrapped in an
            // already-completed task.
            return Task.FromResult(new ProposalCommentCreatedData
            {
                Proposal = new ProposalNameData { Name = source.Name.Name, Version = source.Name.Version },
                Comment = @event.Comment.Id.Value
            });
        }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetCollaborationEvent" />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Reads the comment from the event but the proposal from args, not from the event.
            return new ProposalActivityCommentCreated(args.Event.Comment, args.Proposal, args.User.Name, args.EventInfo);
        }
    }
}
