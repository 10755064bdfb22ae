/*
 * Handles a task-activity unlocked event by passing it to the shared task-activity base and naming
 * only the notification to raise. CreateEvent builds that notification from the notification the
 * base supplies plus the event's record and proposal.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    public sealed class OnTaskEventUnlocked
    : OnTaskActivityEventsBase<TaskActivityUnlocked, TaskUnlockedNotification>,
        IDomainEventHandler<TaskActivityUnlocked>
    {
        // // Constructors

        public OnTaskEventUnlocked(IServiceProvider provider) : base(provider)
        {

        }

        // // IDomainEventHandler<TaskActivityUnlocked> Methods

        public async Task<DomainEventResponse> HandleAsync(TaskActivityUnlocked @event, SharedKernel.IDomainContext context)
        {
            // All processing happens in the base's HandleCoreAsync; this method only exposes it
            // through the handler interface.
            return await HandleCoreAsync(@event, context);
        }

        // // OnTaskActivityEventsBase<TaskActivityUnlocked, TaskUnlockedNotification> Methods

        protected override TaskUnlockedNotification CreateEvent(Notification notification, TaskActivityUnlocked @event)
        {
            // Copies EventInfo and Proposal from the incoming event, so the notification points at
            // the same record and proposal.
            return new TaskUnlockedNotification(notification, @event.EventInfo, @event.Proposal);
        }
    }
}
