/*
 * Records a reply to a proposal comment as a collaboration activity. The event carries the comment
 * and the reply but no proposal, so the proposal is looked up through the comment's activity feed.
 * The ProposalReplyAddedData payload then stores the proposal's name and version plus the comment
 * and reply ids. A ProposalActivityReplyAdded event is built from the comment, the reply and the
 * proposal in args.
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
    public sealed class OnProposalReplyAdded : ProposalDomainEventHandlerBase<ProposalReplyAdded, ProposalReplyAddedData>, IDomainEventHandler<ProposalReplyAdded>
    {
        public OnProposalReplyAdded(IServiceProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// Comment.ActivityFeed must be set, because the base helper uses that feed to find the
        /// proposal.
        /// </summary>
        protected override async Task<Proposal> GetSourceAsync(ProposalReplyAdded @event)
        {
            return await GetProposalFromActivityAsync(@event.Comment.ActivityFeed);
        }

        protected override Task<ProposalReplyAddedData> GetData(Proposal source, ProposalReplyAdded @event)
        {
            // Comment and Reply are stored as their raw id values, not as objects.
            return Task.FromResult(new ProposalReplyAddedData()
            {
                Proposal = new() { Name = source.Name.Name, Version = source.Name.Version },
                Comment = @event.Comment.Id.Value,
                Reply = @event.Reply.Id.Value,
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The proposal comes from args because the event itself carries none.
            return new ProposalActivityReplyAdded(args.Event.Comment, args.Event.Reply, args.Proposal, args.User.Name, args.EventInfo);
        }
    }
}
