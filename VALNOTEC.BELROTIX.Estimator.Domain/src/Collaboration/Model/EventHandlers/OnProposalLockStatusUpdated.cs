/*
 * Turns a proposal lock or unlock event from proposal management into a collaboration record. It
 * resolves the proposal, builds a ProposalLockStatusUpdatedData payload with the proposal's name,
 * version and new lock flag, and creates the collaboration event of the same name. The bare name
 * ProposalLockStatusUpdated is aliased to the proposal-management event, so the collaboration
 * event has to be written with its DomainEvents prefix.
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
using ProposalLockStatusUpdated = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents.ProposalLockStatusUpdated;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnProposalLockStatusUpdated : ProposalDomainEventHandlerBase<ProposalLockStatusUpdated, ProposalLockStatusUpdatedData>, IDomainEventHandler<ProposalLockStatusUpdated>
    {
        public OnProposalLockStatusUpdated(IServiceProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// Unlike the handlers that take the proposal straight off the event, this one looks it up
        /// through the base helper and passes the event along with the proposal reference.
        /// </summary>
        protected override async Task<Proposal> GetSourceAsync(ProposalLockStatusUpdated @event)
        {
            return await GetProposalAsync(@event.Proposal, @event);
        }

        protected override Task<ProposalLockStatusUpdatedData> GetData(Proposal source, ProposalLockStatusUpdated @event)
        {
            // Name and version come from the resolved source, not from the event, so the payload
            // matches what GetSourceAsync returned.
            return Task.FromResult(new ProposalLockStatusUpdatedData()
            {
                Proposal = new() { Name = source.Name.Name, Version = source.Name.Version },
                IsLocked = @event.IsLocked,
            });
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The proposal comes from args, and the lock flag still comes from the triggering
            // event.
            return new DomainEvents.ProposalLockStatusUpdated(args.Proposal, args.Event.IsLocked, args.User.Name, args.EventInfo);
        }
    }
}
