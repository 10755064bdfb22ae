/*
 * Records the completion of resource changes on a proposal as a collaboration activity. The
 * proposal is taken straight from the completion event. The ProposalResourceChangesCompletedData
 * payload holds the proposal's name and version, the report id and the report's status. A
 * ProposalActivityResourceChangesCompleted event is created from the proposal, the report and its
 * status. The overrides are declared in a different order from the other handlers, which does not
 * affect how they are called.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnProposalResourceChangesCompleted : ProposalDomainEventHandlerBase<ResourceChangesProposalCompleted, ProposalResourceChangesCompletedData>, IDomainEventHandler<ResourceChangesProposalCompleted>
    {
        public OnProposalResourceChangesCompleted(IServiceProvider provider) : base(provider)
        {
        }

        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The status is passed as its own argument even though it is read from the same
            // report's Data, so the activity and the payload both take Report.Data.Status.
            return new ProposalActivityResourceChangesCompleted(args.Proposal, args.Event.Report, args.Event.Report.Data.Status, args.User.Name, args.EventInfo);
        }

        protected override Task<ProposalResourceChangesCompletedData> GetData(Proposal source, ResourceChangesProposalCompleted @event)
        {
            // Only the report's raw id value is stored, with its status alongside.
            return Task.FromResult(new ProposalResourceChangesCompletedData()
            {
                Proposal = new() { Name = @event.Proposal.Name.Name, Version = @event.Proposal.Name.Version },
                Report = @event.Report.Id.Value,
                Status = @event.Report.Data.Status,
            });
        }

        /// <summary>
        /// The completion event already holds the proposal, so no lookup is needed.
        /// </summary>
        protected override Task<Proposal> GetSourceAsync(ResourceChangesProposalCompleted @event)
        {
            return Task.FromResult(@event.Proposal);
        }
    }
}
