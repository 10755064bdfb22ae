/*
 * Records a change to a proposal's period as a collaboration activity. The proposal comes directly
 * from the event. The ProposalPeriodChangedData payload holds the proposal's identity, the new and
 * previous start and end dates, and the previous duration. The collaboration event is a
 * ProposalActivityPeriodChanged built from the event's proposal and previous period.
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
    public sealed class OnProposalPeriodChanged : ProposalDomainEventHandlerBase<ProposalPeriodChanged, ProposalPeriodChangedData>, IDomainEventHandler<ProposalPeriodChanged>
    {
        public OnProposalPeriodChanged(IServiceProvider provider) : base(provider)
        {
        }

        protected override Task<Proposal> GetSourceAsync(ProposalPeriodChanged @event)
        {
            return Task.FromResult(@event.Proposal);
        }

        protected override Task<ProposalPeriodChangedData> GetData(Proposal source, ProposalPeriodChanged @event)
        {
            // Period is the proposal's current range and Previous is the range before the change.
            // PreviousDuration is the previous range's GetDuration result, narrowed with an
            // explicit int cast.
            return Task.FromResult(new ProposalPeriodChangedData()
            {
                Proposal = new() { Name = @event.Proposal.Name.Name, Version = @event.Proposal.Name.Version },
                Period = new() { Start = @event.Proposal.Period.StartDate, End = @event.Proposal.Period.EndDate },
                Previous = new() { Start = @event.Previous.StartDate, End = @event.Previous.EndDate },
                PreviousDuration = (int)@event.Previous.GetDuration(),
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The previous period object itself is passed, not the payload, so the activity
            // carries the whole prior range.
            return new ProposalActivityPeriodChanged(args.Event.Proposal, args.Event.Previous, args.User.Name, args.EventInfo);
        }
    }
}
