using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.EditManager
{
    /// <summary>
    /// Guards the lock store with access tags: a lock is written only when the user may access
    /// the item it locks; reads go straight through.
    /// </summary>
    public sealed class EntityLockAccessTagEditManager
        : AccessTagEditManager<EntityLock>, ILockRepository
    {
        private ILockRepository repository;

        public EntityLockAccessTagEditManager(IServiceProvider provider, ILockRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Access is judged on the item each lock roots, not on the lock itself.
        /// </summary>
        protected override IEditStrategy GetEditStrategy(EditAction action) => new EntityLockAccessTagEditStrategy(provider);

        /// <summary>
        /// Validation is skipped when the base class allows it, or when no proposal of the locked
        /// items has access tags: their items then have no taggable component to judge.
        /// </summary>
        protected override async Task<bool> CanSkipValidationAsync(AggregateRoot[] aggregates, EditAction action)
        {
            if (await base.CanSkipValidationAsync(aggregates, action)) { return true; }

            var components = provider.GetService<ITaggableComponentRepository>();
            foreach (var proposal in aggregates.Cast<EntityLock>().Select(l => l.Proposal).Distinct())
            {
                if (await components.HasTagsAsync(proposal)) { return false; }
            }

            return true;
        }

        public async Task CreateAsync(EntityLock @lock)
        {
            if (await CanEditAsync(EditAction.Create, @lock))
            {
                await repository.CreateAsync(@lock);
            }
        }

        public async Task DeleteAsync(EntityLock @lock)
        {
            if (await CanEditAsync(EditAction.Delete, @lock))
            {
                await repository.DeleteAsync(@lock);
            }
        }

        public async Task UpdateAsync(IEnumerable<EntityLock> @lock)
        {
            var editResult = await BeginEditAsync(EditAction.Update, @lock.ToArray());

            await repository.UpdateAsync(editResult.GetSucceeded<EntityLock>());

            RecordFailed(editResult.GetFailed<AccessTagBeginEditResult>().ToArray());
        }

        public async Task<IEnumerable<EntityLock>> FindByProposalAsync(EntityId proposal)
        {
            return await repository.FindByProposalAsync(proposal);
        }

        public async Task<EntityLock> FindByRootAsync(EntityId source, LockAggregateType type)
        {
            return await repository.FindByRootAsync(source, type);
        }

        public async Task<IEnumerable<EntityLock>> FindByRootAsync(LockAggregateType type, params EntityId[] roots)
        {
            return await repository.FindByRootAsync(type, roots);
        }

        public async Task<IEnumerable<EntityLock>> FindByUserAsync(User user)
        {
            return await repository.FindByUserAsync(user);
        }

        public async Task<LockInfoCollection> ResolveLockInfoCollectionAsync(params AggregateRoot[] aggregates)
        {
            return await repository.ResolveLockInfoCollectionAsync(aggregates);
        }

        public async Task<LockInfoCollection> ResolveLockInfoCollectionAsync(LockAggregateType type, params EntityId[] ids)
        {
            return await repository.ResolveLockInfoCollectionAsync(type, ids);
        }
    }
}
