/*
 * Records a proposal duration change as a proposal activity. The proposal is taken straight from
 * the event, with no lookup. Skip returns the proposal's HasPeriod flag, so it reports true for
 * proposals that have a period. The payload keeps the new duration and the previous value as plain
 * values. The collaboration event is built from the event's proposal and its Adjustment rather
 * than from args.Proposal.
 */
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// Proposal Duration changed event handler
    /// </summary>
    public sealed class OnProposalDurationChanged : ProposalDomainEventHandlerBase<ProposalDurationChanged, ProposalDurationChangedData>, IDomainEventHandler<ProposalDurationChanged>
    {
        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}(IServiceProvider)" />
        public OnProposalDurationChanged(global::System.IServiceProvider provider) : base(provider) { }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.Skip" />
        protected override bool Skip(ProposalDurationChanged @event, Proposal proposal)
        {
            // True whenever the proposal has a period, false otherwise; no other condition is
            // checked.
            return proposal.HasPeriod;
        }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetSourceAsync{TEvent}" />
        protected override Task<Proposal> GetSourceAsync(ProposalDurationChanged @event) { return Task.FromResult(@event.Proposal); }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetData" />
        protected override Task<ProposalDurationChangedData> GetData(Proposal source, ProposalDurationChanged @event)
        {
            // The source parameter is not used. Name, version and Duration come from the event's
            // proposal, and Previous from the event, so the payload holds both the new and the old
            // duration.
            return Task.FromResult(new ProposalDurationChangedData
            {
                Proposal = new ProposalNameData { Name = @event.Proposal.Name.Name, Version = @event.Proposal.Name.Version },
                Duration = @event.Proposal.Duration.Value,
                Previous = @event.Previous.Value
            });
        }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetCollaborationEvent" />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The activity receives Adjustment rather than the previous duration stored in the
            // payload, and the event's proposal rather than args.Proposal.
            return new ProposalActivityDurationChanged(args.Event.Proposal, args.Event.Adjustment, args.User.Name, args.EventInfo);
        }
    }
}
