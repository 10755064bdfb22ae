/*
 * Records a proposal's switch from a duration to a dated period. It uses the same
 * ProposalPeriodChangedData payload and ProposalActivityPeriodChanged event as a period change.
 * The proposal is taken straight from the event. No earlier date range is recorded here, so the
 * payload leaves Previous null and keeps only the earlier value as PreviousDuration.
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
    public sealed class OnProposalPeriodSwitched : ProposalDomainEventHandlerBase<ProposalDurationToPeriodSwitched, ProposalPeriodChangedData>, IDomainEventHandler<ProposalDurationToPeriodSwitched>
    {
        public OnProposalPeriodSwitched(IServiceProvider provider) : base(provider)
        {
        }

        protected override Task<Proposal> GetSourceAsync(ProposalDurationToPeriodSwitched @event)
        {
            return Task.FromResult(@event.Proposal);
        }

        protected override Task<ProposalPeriodChangedData> GetData(Proposal source, ProposalDurationToPeriodSwitched @event)
        {
            // Previous is null and PreviousDuration is the event's Previous value cast to int, so
            // readers of this data must not expect a previous start and end.
            return Task.FromResult(new ProposalPeriodChangedData()
            {
                Proposal = new() { Name = @event.Proposal.Name.Name, Version = @event.Proposal.Name.Version },
                Period = new() { Start = @event.Proposal.Period.StartDate, End = @event.Proposal.Period.EndDate },
                Previous = null,
                PreviousDuration = (int)@event.Previous,
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // args.Event.Previous in this handler is the value the payload casts to int, not a
            // start-to-end range.
            return new ProposalActivityPeriodChanged(args.Event.Proposal, args.Event.Previous, args.User.Name, args.EventInfo);
        }
    }
}
