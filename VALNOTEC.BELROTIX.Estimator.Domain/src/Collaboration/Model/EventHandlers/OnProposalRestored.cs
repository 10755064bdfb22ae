/*
 * Turns a proposal-restore event into an activity feed record. The proposal is taken straight from
 * the event. The stored data holds its name and version and the lock status before and after the
 * restore. The feed entry gets only the proposal, the user's name and the event info.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// Records a restore of the proposal, keeping the lock state before and after it.
    /// </summary>
    public sealed class OnProposalRestored : ProposalDomainEventHandlerBase<ProposalRestored, ProposalRestoredData>, IDomainEventHandler<ProposalRestored>
    {
        public OnProposalRestored(IServiceProvider provider) : base(provider)
        {
        }

        protected override Task<Proposal> GetSourceAsync(ProposalRestored @event)
        {
            // No lookup is made, so the event's own proposal instance is handed on as the source.
            return Task.FromResult(@event.Proposal);
        }

        /// <summary>
        /// Every value is read from the event, so source goes unused. Both lock statuses are copied
        /// as given, without being compared.
        /// </summary>
        protected override Task<ProposalRestoredData> GetData(Proposal source, ProposalRestored @event)
        {
            return Task.FromResult(new ProposalRestoredData()
            {
                Proposal = new() { Name = @event.Proposal.Name.Name, Version = @event.Proposal.Name.Version },
                PreviousLockStatus = @event.PreviousLockStatus,
                ChangedLockStatus = @event.ChangedLockStatus
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The feed entry itself does not take the lock states, which are kept only in the
            // data.
            return new ProposalActivityRestored(args.Event.Proposal, args.User.Name, args.EventInfo);
        }
    }
}
