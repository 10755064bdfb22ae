/*
 * Three handlers react to workflow step events on a proposal breakdown structure activity: a step
 * being advanced, rejected or overridden. Each one passes the incoming event to the shared base
 * class through HandleCoreAsync. Each one also supplies the CreateEvent hook, which turns a
 * Notification and the source event into the matching notification event type. The classes differ
 * only in their generic event types. All three build their notification from the same three
 * inputs: the notification, the event's EventInfo and its Proposal.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnPBSWorkflowStepAdvanced : OnProposalBreakdownStructureActivityEventsBase<PBSActivityWorkflowStepAssignmentAdvanced, PBSWorkflowStepAssignmentAdvancedNotification>, IDomainEventHandler<PBSActivityWorkflowStepAssignmentAdvanced>
    {
        public OnPBSWorkflowStepAdvanced(IServiceProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// Entry point reached through IDomainEventHandler dispatch. All the work happens in the
        /// base's HandleCoreAsync, and its response is returned unchanged.
        /// </summary>
        public async Task<DomainEventResponse> HandleAsync(PBSActivityWorkflowStepAssignmentAdvanced @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Override of the base class's hook for building the outgoing notification event. The
        /// advanced event's EventInfo and Proposal are carried into it alongside the given
        /// Notification.
        /// </summary>
        protected override PBSWorkflowStepAssignmentAdvancedNotification CreateEvent(Notification notification, PBSActivityWorkflowStepAssignmentAdvanced @event)
        {
            return new PBSWorkflowStepAssignmentAdvancedNotification(notification, @event.EventInfo, @event.Proposal);
        }
    }

    public sealed class OnPBSWorkflowStepRejected : OnProposalBreakdownStructureActivityEventsBase<PBSActivityWorkflowStepAssignmentRejected, PBSWorkflowStepAssignmentRejectedNotification>, IDomainEventHandler<PBSActivityWorkflowStepAssignmentRejected>
    {
        public OnPBSWorkflowStepRejected(IServiceProvider provider) : base(provider)
        {
        }

        public async Task<DomainEventResponse> HandleAsync(PBSActivityWorkflowStepAssignmentRejected @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context).ConfigureAwait(false);
        }

        /// <summary>
        /// Same shape as the advanced handler's hook, producing the rejected-step notification type
        /// from the same three inputs.
        /// </summary>
        protected override PBSWorkflowStepAssignmentRejectedNotification CreateEvent(Notification notification, PBSActivityWorkflowStepAssignmentRejected @event)
        {
            return new PBSWorkflowStepAssignmentRejectedNotification(notification, @event.EventInfo, @event.Proposal);
        }
    }

    public sealed class OnPBSWorkflowStepOverriden : OnProposalBreakdownStructureActivityEventsBase<PBSActivityWorkflowStepAssignmentOverriden, PBSWorkflowStepAssignmentOverridenNotification>, IDomainEventHandler<PBSActivityWorkflowStepAssignmentOverriden>
    {
        public OnPBSWorkflowStepOverriden(IServiceProvider provider) : base(provider)
        {
        }

        public async Task<DomainEventResponse> HandleAsync(PBSActivityWorkflowStepAssignmentOverriden @event, IDomainContext context)
        {
            return await HandleCoreAsync(@event, context).ConfigureAwait(false);
        }


        /// <summary>
        /// Same shape again for the overridden-step notification type. Only the generic types
        /// separate these three handlers.
        /// </summary>
        protected override PBSWorkflowStepAssignmentOverridenNotification CreateEvent(Notification notification, PBSActivityWorkflowStepAssignmentOverriden @event)
        {
            return new PBSWorkflowStepAssignmentOverridenNotification(notification, @event.EventInfo, @event.Proposal);
        }
    }
}
