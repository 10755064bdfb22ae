/*
 * Decides whether the context user may begin editing the entities behind a batch of entity locks.
 * Each lock's root type and source id are used to load the locked entity's taggable component from
 * the repository, the access service judges those components, and each verdict is mapped back to
 * its lock by root source. All locks in one call must have the same root type, and only PBS and
 * Task roots are accepted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.AccessTags;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using IServiceProvider = System.IServiceProvider;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.EditManager
{
    public sealed class EntityLockAccessTagEditStrategy : IEditStrategy
    {
        private readonly IServiceProvider provider;

        public EntityLockAccessTagEditStrategy(IServiceProvider provider)
        {
            this.provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }

        public async Task<IEnumerable<IBeginEditResult>> BeginEdit(
            EntityId userId,
            params AggregateRoot[] aggregates)
        {
            var validator = provider.GetService<IContextUserCanAccessTaggableService>();
            // Components are loaded before validation, so an empty batch, mixed root types or a
            // non-lock aggregate throw here before the service is called.
            var taggables = await GetTaggablesAsync(aggregates);
            var validations = await validator.CanAccessAsync(taggables);

            // The repository may return fewer components than there are sources, for example when
            // a source has no component; the count check then throws.
            if (validations.Results.Length != aggregates.Length)
                throw new System.InvalidOperationException("Invalid aggregates");

            var res = new List<AccessTagBeginEditResult>();

            foreach (var validation in validations.Results)
            {
                // Every aggregate is already known to be an EntityLock because GetLocks cast each
                // one, so this lookup only has to find the lock whose root source equals the
                // component source.
                var aggregate = aggregates
                    .First(a => (a as EntityLock).Root.Source == validation.Component.Source);
                res.Add(new AccessTagBeginEditResult(aggregate, validation.CanAccess));
            }

            return res;
        }

        private async Task<ITaggableComponent[]> GetTaggablesAsync(AggregateRoot[] aggregates)
        {
            var locks = GetLocks(aggregates);

            // First throws on an empty batch; the first lock's root type becomes the type every
            // other lock must share, so roots of PBS, PBS, Task fail with "Invalid lock types".
            var type = locks.First()
                .Root.Type;

            if (locks.Any(l => l.Root.Type != type))
                throw new InvalidOperationException("Invalid lock types");

            var rep = provider.GetService<ITaggableComponentRepository>();
            // All sources go to the repository in one call, filtered by the single component type
            // derived from the shared lock type.
            var sources = locks.Select(l => l.Root.Source).ToArray();

            var taggables = await rep
                .FindManyBySourceAsync(sources, GetComponentType(type));

            return taggables.ToArray();
        }

        private EntityLock[] GetLocks(AggregateRoot[] aggregates)
        {
            // A direct cast is used, so any aggregate that is not an EntityLock throws
            // InvalidCastException.
            return aggregates
                .Select(a => (EntityLock)a)
                .ToArray();
        }

        /// <summary>
        /// Only PBS and task locks carry access tags; resource lock types throw
        /// NotSupportedException.
        /// </summary>
        private ComponentType GetComponentType(LockAggregateType lockType)
        {
            switch (lockType)
            {
                case LockAggregateType.PBS: return ComponentType.PBS;
                case LockAggregateType.Task: return ComponentType.Task;
                default: throw new NotSupportedException();
            }
        }

        public Task EndEdit(params AggregateRoot[] aggregates)
        {
            throw new System.NotImplementedException();
        }
    }
}
