/*
 * Carries a lock from a copied task over to its copy. It asks the lock repository for Task-type
 * lock info on the source task's id alone, and if any comes back it locks the target task through
 * the lock task service; when the source has no lock info, the copy stays unlocked. Both services
 * are resolved from the provider on each call, and the handler returns an empty response on either
 * path.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.EventHandlers
{
    public sealed class OnTaskCopied : IDomainEventHandler<TaskCopied>
    {
        private readonly IServiceProvider provider;
        public OnTaskCopied(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<DomainEventResponse> HandleAsync(TaskCopied @event, IDomainContext context)
        {
            var cached = await provider.GetService<ILockRepository>().ResolveLockInfoCollectionAsync(LockAggregateType.Task, new EntityId[] { @event.Source.Id });

            if (!cached.Any())
                return DomainEventResponse.Empty;

            await provider.GetService<ILockTaskService>().LockAsync(@event.Target);
            return DomainEventResponse.Empty;
        }
    }
}
