/*
 * Records a PBS lock as collaboration activity through the PBS handler base class hooks. The
 * locked PBS named on the event is reloaded by the base lookup helper. The data pairs the PBS name
 * with a PBSName label taken from the proposal's general info. The collaboration event is built
 * from args alone.
 */
using Common = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using Data = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using Dom = VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.PBS.EventHandlers
{
	public class OnProposalBreakdownStructureLocked : Common.ProposalBreakdownStructureDomainEventHandlerBase<Lock.Model.DomainEvents.ProposalBreakdownStructureLocked, Data.ProposalBreakdownStructureLockedData>,
		IDomainEventHandler<Lock.Model.DomainEvents.ProposalBreakdownStructureLocked>
	{
		public OnProposalBreakdownStructureLocked(IServiceProvider provider) : base(provider)
		{
		}

		/// <summary>
		/// The lock event's PBS value is passed to the base lookup, so the source is a freshly
		/// loaded ProposalBreakdownStructure.
		/// </summary>
		protected override async Task<ProposalBreakdownStructure> GetSourceAsync(Lock.Model.DomainEvents.ProposalBreakdownStructureLocked @event) => await GetProposalBreakdownStructureAsync(@event.PBS);
		protected override async Task<Data.ProposalBreakdownStructureLockedData> GetData(ProposalBreakdownStructure source, Estimator.Domain.ProposalManagement.Model.Proposal container, Lock.Model.DomainEvents.ProposalBreakdownStructureLocked @event)
		{
			// The general info of the proposal passed as container supplies the PBSName label.
			// That makes this an extra asynchronous lookup on each lock event.
			var generalInfo = await GetProposalGeneralInfoAsync(container.Id);

			return new Data.ProposalBreakdownStructureLockedData()
			{
				PBS = source.Name.Value,
				PBSName = generalInfo.PBSName.Value
			};
		}
		/// <summary>
		/// Needs nothing from the lock event itself; source, user name, event info and proposal all
		/// come from args.
		/// </summary>
		protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args) =>
			new Dom.ProposalBreakdownStructureActivityLocked(args.Source, args.User.Name, args.EventInfo, args.Proposal);
	}
}
