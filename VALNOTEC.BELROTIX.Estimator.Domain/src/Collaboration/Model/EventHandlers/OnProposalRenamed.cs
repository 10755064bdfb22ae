/*
 * Records a proposal rename as a collaboration activity. The proposal comes directly from the
 * event. The ProposalRenamedData payload pairs the proposal's current name and version with the
 * earlier ones. A ProposalActivityRenamed event is created from the event's proposal and previous
 * name.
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
    public sealed class OnProposalRenamed : ProposalDomainEventHandlerBase<ProposalRenamed, ProposalRenamedData>, IDomainEventHandler<ProposalRenamed>
    {
        public OnProposalRenamed(IServiceProvider provider) : base(provider)
        {
        }

        protected override Task<Proposal> GetSourceAsync(ProposalRenamed @event)
        {
            return Task.FromResult(@event.Proposal);
        }

        protected override Task<ProposalRenamedData> GetData(Proposal source, ProposalRenamed @event)
        {
            // Proposal is read after the rename and so holds the new name, while Previous holds
            // the name and version from before. For example, renaming A to B gives Proposal.Name B
            // and Previous.Name A.
            return Task.FromResult(new ProposalRenamedData()
            {
                Proposal = new() { Name = @event.Proposal.Name.Name, Version = @event.Proposal.Name.Version },
                Previous = new() { Name = @event.Previous.Name, Version = @event.Previous.Version },
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Both the current and previous names come from the event, not from args.Proposal.
            return new ProposalActivityRenamed(args.Event.Proposal, args.Event.Previous, args.User.Name, args.EventInfo);
        }
    }
}
