/*
 * Handles domain events asynchronously; being contravariant, a base-event handler also fits
 * derived events.
 */
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Events
{
    public interface IDomainEventHandler<in T> where T: DomainEvent
    {
        Task<DomainEventResponse> HandleAsync(T @event, IDomainContext context);
    }
}
