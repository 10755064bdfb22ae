/*
 * Handles a batch event of copied PBS activity feeds, with every override here working on one
 * inner ProposalBreakdownStructureActivityFeedCopied rather than on the batch. For each inner
 * event the PBS and feed are taken from the event. The payload records the names of both the
 * copy's origin (FromPBS) and its target (PBS), together with the proposal's PBSName. A
 * ProposalBreakdownStructureActivityCopied is then built from the same two structures. The cache
 * properties are resolved from the service provider on demand.
 */
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
	public class OnProposalBreakdownStructureActivityFeedsCopied : ProposalBreakdownStructureBatchDomainEventHandlerBase<ProposalBreakdownStructureActivityFeedsCopied, ProposalBreakdownStructureActivityFeedCopied, ProposalBreakdownStructureCopiedData>, IDomainEventHandler<ProposalBreakdownStructureActivityFeedsCopied>
	{
		public OnProposalBreakdownStructureActivityFeedsCopied(IServiceProvider provider) : base(provider) { }

		protected override Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureActivityFeedCopied innerEvent)
		{
			return Task.FromResult(innerEvent.PBS);
		}

		protected override Task<ProposalBreakdownStructureActivityFeed> GetActivityAsync(ProposalBreakdownStructure source, ProposalBreakdownStructureActivityFeedCopied innerEvent)
		{
			return Task.FromResult(innerEvent.ActivityFeed);
		}

		protected override async Task<ProposalBreakdownStructureCopiedData> GetData(ProposalBreakdownStructure source, Proposal container, ProposalBreakdownStructureActivityFeedCopied innerEvent)
		{
			// FromPBS and PBS are both display names taken from the inner event: copying from a
			// structure named A into one named B gives FromPBS A and PBS B.
			var proposalGeneralInfo = await GetProposalGeneralInfoAsync(container.Id);

			return new ProposalBreakdownStructureCopiedData
			{
				FromPBS = innerEvent.FromPBS.Name.Value,
				PBS = innerEvent.PBS.Name.Value,
				PBSName = proposalGeneralInfo.PBSName.Value
			};
		}

		protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
		{
			// Both the origin and the target structures are passed, in that order, ahead of the
			// user name.
			return new ProposalBreakdownStructureActivityCopied(args.Event.FromPBS, args.Event.PBS, args.User.Name, args.EventInfo, args.Proposal);
		}

		/// <summary>
		/// Each property read calls Provider.GetService anew, so these overrides hold no instance
		/// of their own.
		/// </summary>
		protected override IProposalBreakdownStructureCache ProposalBreakdownStructureCache => Provider.GetService<IProposalBreakdownStructureCache>();
		protected override IProposalBreakdownStructureActivityFeedCache ProposalBreakdownStructureActivityFeedCache => Provider.GetService<IProposalBreakdownStructureActivityFeedCache>();
		protected override IUserCache UserCache => Provider.GetService<IUserCache>();
		protected override IProposalCache ProposalCache => Provider.GetService<IProposalCache>();
		protected override IProposalGeneralInfoCache ProposalGeneralInfoCache => Provider.GetService<IProposalGeneralInfoCache>();
	}
}
