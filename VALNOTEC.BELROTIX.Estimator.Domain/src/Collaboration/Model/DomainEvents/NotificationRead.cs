/*
 * Carries the Notification that was marked read. The constructor rejects null, and the property
 * cannot change after construction.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents
{
    public sealed class NotificationRead : DomainEvent
    {
        public NotificationRead(Notification notification)
        {
            if (notification == null) throw new ArgumentNullException("notification");

            Notification = notification;
        }

        public Notification Notification { get; private set; }
    }
}
