/*
 * Turns the domain event for a reply removed from a PBS comment into collaboration output by
 * supplying three overrides to the shared PBS handler base. GetSourceAsync resolves the PBS,
 * GetData builds the ProposalBreakdownStructureReplyRemovedData payload with the PBS name and the
 * comment and reply ids, and GetCollaborationEvent creates the matching activity. It is
 * constructed from an IServiceProvider passed straight to the base.
 */
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
    public class OnProposalBreakdownStructureReplyRemoved :
        ProposalBreakdownStructureDomainEventHandlerBase<ProposalBreakdownStructureReplyRemoved, ProposalBreakdownStructureReplyRemovedData>, IDomainEventHandler<ProposalBreakdownStructureReplyRemoved>
    {
        public OnProposalBreakdownStructureReplyRemoved(IServiceProvider provider)
            : base(provider)
        {
        }

        /// <summary>
        /// The event carries no PBS reference, so the PBS is found through the activity feed that
        /// owns the comment.
        /// </summary>
        protected override async Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureReplyRemoved @event)
        {
            return await this.GetProposalBreakdownStructureFromActivityAsync(@event.Comment.ActivityFeed);
        }

        /// <summary>
        /// Nothing here is awaited, so the payload is wrapped in a completed task. PBSName is left
        /// unset and the container is not used.
        /// </summary>
        protected override Task<ProposalBreakdownStructureReplyRemovedData> GetData(ProposalBreakdownStructure source, Proposal container, ProposalBreakdownStructureReplyRemoved @event)
        {
            return Task.FromResult(new ProposalBreakdownStructureReplyRemovedData
            {
                PBS = source.Name.Value,
                Comment = @event.Comment.Id.Value,
                Reply = @event.Reply.Id.Value           
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Both the comment and the reply from the event are passed on, together with the
            // resolved PBS, user name, event info and proposal from the args.
            return new ProposalBreakdownStructureActivityReplyRemoved(args.Event.Comment, args.Event.Reply, args.Source, args.User.Name, args.EventInfo, args.Proposal);
        }
    }
}
