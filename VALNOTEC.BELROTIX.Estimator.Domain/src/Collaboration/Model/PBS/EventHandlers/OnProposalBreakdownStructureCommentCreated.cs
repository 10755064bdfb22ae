/*
 * Records a comment created on a PBS activity as a collaboration entry. The event carries only the
 * comment, so the PBS is looked up from the comment's activity feed. That resolved structure
 * supplies the PBS name in the payload and is what arrives as Source in the collaboration
 * arguments. The payload also holds the comment's Id and the proposal's PBSName.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
	public class OnProposalBreakdownStructureCommentCreated : ProposalBreakdownStructureDomainEventHandlerBase<ProposalBreakdownStructureCommentCreated, ProposalBreakdownStructureCommentCreatedData>, IDomainEventHandler<ProposalBreakdownStructureCommentCreated>
	{
		public OnProposalBreakdownStructureCommentCreated(IServiceProvider provider) : base(provider) { }

		protected override async Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureCommentCreated @event)
		{
			// Awaited because, unlike the feed handlers, the structure must be resolved from the
			// feed rather than read from the event.
			return await GetProposalBreakdownStructureFromActivityAsync(@event.Comment.ActivityFeed);
		}
		
		protected override async Task<ProposalBreakdownStructureCommentCreatedData> GetData(ProposalBreakdownStructure source, Proposal container, ProposalBreakdownStructureCommentCreated @event)
		{
			var proposalGeneralInfo = await GetProposalGeneralInfoAsync(container.Id);

			return new ProposalBreakdownStructureCommentCreatedData
			{
				PBS = source.Name.Value,
				Comment = @event.Comment.Id.Value,
				PBSName = proposalGeneralInfo.PBSName.Value
			};
		}
		
		protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
		{
			return new ProposalBreakdownStructureActivityCommentCreated(args.Event.Comment, args.Source, args.User.Name, args.EventInfo, args.Proposal);
		}
	}
}
