/*
 * Handles a batch event of imported PBS activity feeds, with each override working on one inner
 * ProposalBreakdownStructureActivityFeedImported. The PBS and feed come straight from the inner
 * event, and the payload pairs the PBS name with the container proposal's PBSName. The result is a
 * ProposalBreakdownStructureActivityImported, the same collaboration event type used for a single
 * import. The five cache properties are resolved from Provider whenever they are read.
 */
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
	public class OnProposalBreakdownStructureActivityFeedsImported : ProposalBreakdownStructureBatchDomainEventHandlerBase<ProposalBreakdownStructureActivityFeedsImported, ProposalBreakdownStructureActivityFeedImported, ProposalBreakdownStructureImportedData>, IDomainEventHandler<ProposalBreakdownStructureActivityFeedsImported>
	{
		public OnProposalBreakdownStructureActivityFeedsImported(IServiceProvider provider) : base(provider) { }

		protected override Task<ProposalBreakdownStructure> GetSourceAsync(ProposalBreakdownStructureActivityFeedImported innerEvent)
		{
			return Task.FromResult(innerEvent.PBS);
		}

		protected override Task<ProposalBreakdownStructureActivityFeed> GetActivityAsync(ProposalBreakdownStructure source, ProposalBreakdownStructureActivityFeedImported innerEvent)
		{
			// The source parameter is ignored; the inner event already holds its feed.
			return Task.FromResult(innerEvent.ActivityFeed);
		}

		protected override async Task<ProposalBreakdownStructureImportedData> GetData(ProposalBreakdownStructure source, Proposal container, ProposalBreakdownStructureActivityFeedImported innerEvent)
		{
			// In the payload, PBS is the structure's Name.Value and PBSName is the proposal-level
			// label. Unlike the copied case, no origin name is recorded.
			var proposalGeneralInfo = await GetProposalGeneralInfoAsync(container.Id);

			return new ProposalBreakdownStructureImportedData
			{
				PBS = innerEvent.PBS.Name.Value,
				PBSName = proposalGeneralInfo.PBSName.Value
			};
		}

		protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
		{
			return new ProposalBreakdownStructureActivityImported(args.Event.PBS, args.User.Name, args.EventInfo, args.Proposal);
		}

		/// <summary>
		/// Resolved through Provider.GetService on every access rather than stored; the order of
		/// these declarations has no effect.
		/// </summary>
		protected override IProposalCache ProposalCache => Provider.GetService<IProposalCache>();
		protected override IProposalGeneralInfoCache ProposalGeneralInfoCache => Provider.GetService<IProposalGeneralInfoCache>();
		protected override IProposalBreakdownStructureCache ProposalBreakdownStructureCache => Provider.GetService<IProposalBreakdownStructureCache>();
		protected override IUserCache UserCache => Provider.GetService<IUserCache>();
		protected override IProposalBreakdownStructureActivityFeedCache ProposalBreakdownStructureActivityFeedCache => Provider.GetService<IProposalBreakdownStructureActivityFeedCache>();
	}
}
