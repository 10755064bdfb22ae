/*
 * Turns a reply-removal event into an activity feed record. The proposal is resolved from the
 * activity feed that owns the comment. Its name and version, together with the comment and reply
 * ids, form the stored data. The feed entry is built from the comment, the reply and the proposal
 * in the args.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// Records the removal of a reply in the proposal's activity feed, mirroring the handler for
    /// added replies.
    /// </summary>
    public sealed class OnProposalReplyRemoved : ProposalDomainEventHandlerBase<ProposalReplyRemoved, ProposalReplyRemovedData>, IDomainEventHandler<ProposalReplyRemoved>
    {
        public OnProposalReplyRemoved(IServiceProvider provider) : base(provider)
        {
        }

        protected override async Task<Proposal> GetSourceAsync(ProposalReplyRemoved @event)
        {
            // The proposal is resolved through the comment's activity feed, because the event
            // names no proposal.
            return await GetProposalFromActivityAsync(@event.Comment.ActivityFeed);
        }

        /// <summary>
        /// Name and version must come from the resolved source, because the event carries no
        /// proposal. Comment and Reply store the raw id values rather than the entities.
        /// </summary>
        protected override Task<ProposalReplyRemovedData> GetData(Proposal source, ProposalReplyRemoved @event)
        {
            return Task.FromResult(new ProposalReplyRemovedData()
            {
                Proposal = new() { Name = source.Name.Name, Version = source.Name.Version },
                Comment = @event.Comment.Id.Value,
                Reply = @event.Reply.Id.Value,
            });

        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Unlike GetData, this passes the comment and reply objects themselves, plus the
            // proposal from args, instead of their id values.
            return new ProposalActivityReplyRemoved(args.Event.Comment, args.Event.Reply, args.Proposal, args.User.Name, args.EventInfo);
        }
    }
}
