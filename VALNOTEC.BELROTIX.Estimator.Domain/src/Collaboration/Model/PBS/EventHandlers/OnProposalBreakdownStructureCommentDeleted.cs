/*
 * Records the deletion of a comment on a PBS activity as a collaboration entry. The PBS is
 * resolved from the deleted comment's activity feed. The payload holds just the PBS name and the
 * comment's Id with no general-info lookup, so GetData completes synchronously through
 * Task.FromResult.
 */
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
	public class OnProposalBreakdownStructureCommentDeleted : ProposalBreakdownStructureDomainEventHandlerBase<ProposalBreakdownStructureCommentDeleted, ProposalBreakdownStructureCommentDeletedData>, IDomainEventHandler<ProposalBreakdownStructureCommentDeleted>
	{
		public OnProposalBreakdownStructureCommentDeleted(IServiceProvider provider) : base(provider) { }

		protected override async Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureCommentDeleted @event)
		{
			// The deleted comment still exposes its ActivityFeed, which is the only path to the
			// owning structure here.
			return await GetProposalBreakdownStructureFromActivityAsync(@event.Comment.ActivityFeed);
		}

		protected override Task<ProposalBreakdownStructureCommentDeletedData> GetData(ProposalBreakdownStructure source, Proposal container, ProposalBreakdownStructureCommentDeleted @event)
		{
			// PBS comes from the resolved source's name, not from the event.
			return Task.FromResult(new ProposalBreakdownStructureCommentDeletedData
			{
				PBS = source.Name.Value,
				Comment = @event.Comment.Id.Value,
			});
		}
		
		protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
		{
			return new ProposalBreakdownStructureActivityCommentDeleted(args.Event.Comment, args.Source, args.User.Name, args.EventInfo, args.Proposal);
		}
	}
}
