/*
 * Exposes the session, user, zone, optional logger and log info a domain operation runs with, and
 * also records domain events.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Logger;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel
{
    public interface IDomainContext : IDomainEventRecorder
    {
        EntityId Session { get; }

        EntityId UserId { get; }

        ZoneInfo Zone { get; }

        IDomainLogger? Logger { get; }

        IDomainLogInfo LogInfo { get; }
    }
}
