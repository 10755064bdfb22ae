/*
 * When a user is deleted, it finds the locks the lock repository holds for that user, calls Embed
 * with the deleted user on each, then saves them together in one UpdateAsync call. No lock is
 * removed here, and the handler returns an empty response.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnSystemUserDeleted : IDomainEventHandler<UserDeleted>
    {
        private readonly IServiceProvider provider;
        public OnSystemUserDeleted(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(UserDeleted @event, IDomainContext context)
        {
            var repository = provider.GetService<ILockRepository>();
            var locks = await repository.FindByUserAsync(@event.User);

            foreach (var l in locks)
                l.Embed(@event.User);

            // The update runs once for the whole collection after the loop, so it is called even
            // when no locks were found.
            await repository.UpdateAsync(locks);

            return DomainEventResponse.Empty;
        }
    }
}
