/*
 * Handles an event in which a task's workflow step assignment was advanced. All work goes through
 * the shared task-activity base, and this class only says which notification type results.
 * CreateEvent builds that notification from what the base supplies and from the triggering event's
 * record and proposal.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnTaskWorkflowStepAdvanced
    : OnTaskActivityEventsBase<TaskActivityWorkflowStepAssignmentAdvanced, TaskWorkflowStepAssignmentAdvancedNotification>,
        IDomainEventHandler<TaskActivityWorkflowStepAssignmentAdvanced>
    {
        // // Constructors

        public OnTaskWorkflowStepAdvanced(IServiceProvider provider) : base(provider)
        {

        }

        // // IDomainEventHandler<TaskActivityWorkflowStepAssignmentAdvanced> Methods

        public async Task<DomainEventResponse> HandleAsync(TaskActivityWorkflowStepAssignmentAdvanced @event, SharedKernel.IDomainContext context)
        {
            // Forwards to the base's HandleCoreAsync, which does all the work; this method only
            // fulfils the handler interface for this event type.
            return await HandleCoreAsync(@event, context);
        }

        // // OnTaskActivityEventsBase<TaskActivityWorkflowStepAssignmentAdvanced, TaskWorkflowStepAssignmentAdvancedNotification> Methods

        protected override TaskWorkflowStepAssignmentAdvancedNotification CreateEvent(Notification notification, TaskActivityWorkflowStepAssignmentAdvanced @event)
        {
            // The event's EventInfo and Proposal are passed along, so the notification refers to
            // the same stored record and proposal as the event.
            return new TaskWorkflowStepAssignmentAdvancedNotification(notification, @event.EventInfo, @event.Proposal);
        }
    }
}
