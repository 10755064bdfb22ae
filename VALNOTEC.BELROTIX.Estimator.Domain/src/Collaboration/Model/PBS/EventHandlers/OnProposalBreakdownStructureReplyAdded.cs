/*
 * Records a reply added to a comment on a PBS activity feed as collaboration activity through the
 * PBS handler base class hooks. The PBS is resolved from the activity feed the comment belongs to.
 * The data stores the PBS name, the comment and reply ids, and the proposal's PBSName label. The
 * collaboration event carries the comment, the reply and the source.
 */
using Common = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using Data = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
	public class OnProposalBreakdownStructureReplyAdded : Common.ProposalBreakdownStructureDomainEventHandlerBase<DomainEvents.ProposalBreakdownStructureReplyAdded, Data.ProposalBreakdownStructureReplyAddedData>,
		IDomainEventHandler<DomainEvents.ProposalBreakdownStructureReplyAdded>
	{
		public OnProposalBreakdownStructureReplyAdded(IServiceProvider provider) : base(provider)
		{
		}

		/// <summary>
		/// The reply event names no PBS directly, so the PBS is found through the comment's
		/// activity feed.
		/// </summary>
		protected override async Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureReplyAdded @event) => await GetProposalBreakdownStructureFromActivityAsync(@event.Comment.ActivityFeed);

		protected override async Task<Data.ProposalBreakdownStructureReplyAddedData> GetData(ProposalBreakdownStructure source, Estimator.Domain.ProposalManagement.Model.Proposal container, ProposalBreakdownStructureReplyAdded @event)
		{
			// General info is fetched by the container id only to supply the PBSName label.
			var generalInfo = await GetProposalGeneralInfoAsync(container.Id);

			return new Data.ProposalBreakdownStructureReplyAddedData()
			{
				PBS = source.Name.Value,
				Comment = @event.Comment.Id.Value,
				Reply = @event.Reply.Id.Value,
				PBSName = generalInfo.PBSName.Value
            };
		}
        /// <summary>
        /// Passes both the Comment and the Reply from the event along with the source, user name,
        /// event info and proposal from args.
        /// </summary>
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args) =>
            new DomainEvents.ProposalBreakdownStructureActivityReplyAdded(args.Event.Comment, args.Event.Reply, args.Source, args.User.Name, args.EventInfo, args.Proposal);
	}
}
