/*
 * Handles an event in which a task's workflow step assignment was overridden. All work goes
 * through the shared task-activity base, and this class only decides which notification type it
 * produces. CreateEvent builds that notification from what the base supplies and from the
 * triggering event's record and proposal.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnTaskWorkflowStepOverriden
    : OnTaskActivityEventsBase<TaskActivityWorkflowStepAssignmentOverriden, TaskWorkflowStepAssignmentOverridenNotification>,
        IDomainEventHandler<TaskActivityWorkflowStepAssignmentOverriden>
    {
        // // Constructors

        public OnTaskWorkflowStepOverriden(IServiceProvider provider) : base(provider)
        {

        }

        // // IDomainEventHandler<TaskActivityWorkflowStepAssignmentOverriden> Methods

        public async Task<DomainEventResponse> HandleAsync(TaskActivityWorkflowStepAssignmentOverriden @event, SharedKernel.IDomainContext context)
        {
            // Forwards to the base's HandleCoreAsync, which does all the work; this method only
            // fulfils the handler interface for this event type.
            return await HandleCoreAsync(@event, context);
        }

        // // OnTaskActivityEventsBase<TaskActivityWorkflowStepAssignmentOverriden, TaskWorkflowStepAssignmentOverridenNotification> Methods

        protected override TaskWorkflowStepAssignmentOverridenNotification CreateEvent(Notification notification, TaskActivityWorkflowStepAssignmentOverriden @event)
        {
            // The event's EventInfo and Proposal are passed along, so the notification refers to
            // the same stored record and proposal as the event.
            return new TaskWorkflowStepAssignmentOverridenNotification(notification, @event.EventInfo, @event.Proposal);
        }
    }
}
