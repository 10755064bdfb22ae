/*
 * Records the completion of a flex shift on a proposal as a proposal activity. The proposal comes
 * straight from the completion event, so no repository lookup is needed. The stored payload keeps
 * the proposal name and version, the report's raw id and the report's status. The collaboration
 * event carries the whole report and its status separately, together with the proposal, user name
 * and event info from the arguments.
 */
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// Proposal Flex Shift completed event handler
    /// </summary>
    public sealed class OnProposalFlexShiftCompleted : ProposalDomainEventHandlerBase<FlexShiftProposalCompleted, ProposalFlexShiftCompletedData>, IDomainEventHandler<FlexShiftProposalCompleted>
    {
        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}(IServiceProvider)" />
        public OnProposalFlexShiftCompleted(global::System.IServiceProvider provider) : base(provider) { }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetCollaborationEvent" />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The status is read from Report.Data and passed as its own argument, next to the
            // report that already contains it.
            return new ProposalActivityFlexShiftCompleted(args.Proposal, args.Event.Report, args.Event.Report.Data.Status,
                args.User.Name, args.EventInfo);
        }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetData"/>
        protected override Task<ProposalFlexShiftCompletedData> GetData(Proposal source, FlexShiftProposalCompleted @event)
        {
            // The source parameter is not used. Everything is read from the event, and the report
            // is stored only by its id value plus status.
            return Task.FromResult(new ProposalFlexShiftCompletedData
            {
                Proposal = new ProposalNameData {Name = @event.Proposal.Name.Name, Version = @event.Proposal.Name.Version},
                Report = @event.Report.Id.Value,
                Status = @event.Report.Data.Status
            });
        }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetSourceAsync{TEvent}"/>
        protected override Task<Proposal> GetSourceAsync(FlexShiftProposalCompleted @event) { return Task.FromResult(@event.Proposal); }
    }
}
