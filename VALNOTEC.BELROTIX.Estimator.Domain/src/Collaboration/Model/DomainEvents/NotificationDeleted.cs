/*
 * Carries the Notification that was deleted. A null notification is rejected in the constructor,
 * and the property is fixed once the event is built.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public sealed class NotificationDeleted : DomainEvent
    {
        public NotificationDeleted(Notification notification)
        {
            if (notification == null) throw new ArgumentNullException("notification");

            Notification = notification;
        }

        public Notification Notification { get; private set; }
    }
}
