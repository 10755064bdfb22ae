/*
 * Locks a single task and hands back the new lock as the event recorder, or an empty recorder when
 * the task already has lock information. The lock is rooted at the task, stamped with the current
 * user and zone from the dispatcher's domain context, and extended with a lock for each related
 * aggregate before it is saved.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using SharedKernel;
    using SharedKernel.ValueObjects;
    using SharedKernel.Events;
    using SharedKernel.Dispatcher;

    using Model;
    using Context; 
    
    using ProposalManagement.Model; 

    using Task = ProposalManagement.Model.Task;

    public sealed class LockTaskService : ILockTaskService
    {
        private readonly IServiceProvider provider;

        public LockTaskService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<IDomainEventRecorder> LockAsync(Task task)
        {
            var repository = provider.GetService<ILockRepository>();

            DomainContext context = GetContext();

            var lockInfo = await repository.ResolveLockInfoCollectionAsync(new AggregateRoot[] { task });

            // Any existing lock info stops here, so an already locked task yields no events and no
            // second lock is created.
            if (lockInfo.Any()) return EmptyEventRecorder.Instance;

            var user = LockUserInfo.Factory.Create(context.User);

            var root = LockObject.Factory.CreateRoot(task.Id, Data.Lock.LockAggregateType.Task);

            var @lock = EntityLock.Factory.Create(EntityId.NextId(), task.Proposal, new ZoneTimestamp(context.Zone), user, root);

            var aggregateFactory =
                provider.GetService<IResolveRelatedTaskAggregatesService>();

            RelatedAggregateCollection aggregates = await aggregateFactory.ResolveAsync(new Task[] { task});

            foreach (var aggregate in
                aggregates.GetLocksFrom(task.Id))
            {
                @lock.Lock(aggregate.Key, aggregate.Value);
            }

            // Unlike the batch service, a failure while saving is not caught and reaches the
            // caller.
            await repository.CreateAsync(@lock);

            return @lock;
        }

        private DomainContext GetContext()
        {
            var dispatcher = provider.GetService<IDomainDispatcher>();

            return ContextHelpers.GetDomainContext(dispatcher.Context);
        }
    }
}
