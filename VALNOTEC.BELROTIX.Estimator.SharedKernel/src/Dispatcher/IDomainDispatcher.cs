/*
 * Registers async callbacks per domain event type and dispatches events with a service provider,
 * under a settable domain context.
 */
using System;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher
{
    public interface IDomainDispatcher
    {
        IDomainContext Context { get; set; }

        Task DispatchAsync<T>(T @event, IServiceProvider provider) where T: DomainEvent;

        void Register<T>(Func<T, IDomainContext, Task> callback) where T: DomainEvent;
    }
}
