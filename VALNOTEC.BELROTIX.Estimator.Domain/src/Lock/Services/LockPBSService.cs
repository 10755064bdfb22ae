/*
 * Locks a single proposal breakdown structure unless a lock is already recorded for it. It deletes
 * the locks found for promotion, builds a root lock stamped with the current user and zone, and
 * adds the related aggregates' locks. It then stores that lock and returns it as the event
 * recorder.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Dispatcher;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.Context;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    public sealed class LockPBSService : ILockPBSService
    {
        private readonly IServiceProvider provider;

        public LockPBSService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<IDomainEventRecorder> LockAsync(ProposalBreakdownStructure pbs)
        {
            var repository = provider.GetService<ILockRepository>();
            var context = GetContext();
            {
                var repo = repository;
                // Any lock info at all for this structure ends the call with the shared empty
                // recorder, so nothing is deleted or created.
                if ((await repo.ResolveLockInfoCollectionAsync(new AggregateRoot[] { pbs })).Any())
                    return EmptyEventRecorder.Instance;
            }
            /// resolving locks for root pbs, to be promoted
            var locks = await provider.GetService<IResolveLocksToPromoteService>()
                .ResolveFromAsync(new[] { pbs });
            // Deletion comes before the create below, so these locks stay deleted if storing the
            // new lock throws.
            foreach (var @lock in locks)
                await EntityLock.DeleteAsync(@lock, async l => { await repository.DeleteAsync(l); });
            var userInfo = LockUserInfo.Factory.Create(context.User);
            var lockObject = LockObject.Factory.CreateRoot(pbs.Id, LockAggregateType.PBS);
            var @lockEntity = EntityLock.Factory.Create(EntityId.NextId(), pbs.Proposal, new ZoneTimestamp(context.Zone), userInfo, lockObject);
            var aggregates = await provider.GetService<IResolveRelatedPBSAggregatesService>().ResolveAsync(new[] { pbs });
            foreach (var j in aggregates.GetLocksFrom(pbs.Id))
                lockEntity.Lock(j.Key, j.Value);
            // No exception is caught here, unlike the batch service, so a failed create reaches
            // the caller.
            await repository.CreateAsync(lockEntity);
            return lockEntity;
        }

        private DomainContext GetContext() => provider.GetService<IDomainDispatcher>()
            .Context.GetDomainContext();
    }
}
