/*
 * Loads, creates, updates and deletes entity locks through an EF Core database context, converting
 * between persisted lock rows and domain EntityLock objects by way of snapshots. Reads eagerly
 * include the six lock-object collections and the user, so the factory receives a complete
 * snapshot. Lookups by root fall back to lock rows that are added to the change tracker but not
 * yet saved. Writes only stage changes on the context, and none of these methods saves it, so the
 * caller must save. Lock-info resolution is handed to a resolver chosen by lock aggregate type.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using VALNOTEC.BELROTIX.Estimator.Data.Lock;
    using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
    using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
    using Microsoft.EntityFrameworkCore;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class LockRepository : BaseContextProvider, ILockRepository
    {
        public LockRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Returns the first lock whose RootId equals the source value, or null when there is none.
        /// The database query cannot see a lock staged by CreateAsync in the same unit of work
        /// before saving, which is why the change tracker is searched next.
        /// </summary>
        public async Task<EntityLock> FindByRootAsync(EntityId source, LockAggregateType type)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            var lockData = await Context.EntityLockSet
                .Include(l => l.PBSLockObjects)
                .Include(l => l.TaskLockObjects)
                .Include(l => l.ResourceAliasLockObjects)
                .Include(l => l.ResourceEstimateLockObjects)
                .Include(l => l.TravelLockObjects)
                .Include(l => l.TravelEstimateLockObjects)
                .Include(l => l.User)
                .FirstOrDefaultAsync(l => l.RootId == source.Value);

            if(lockData == null)
            {
                // Find in the changed list
                lockData = Context.ChangeTracker.Entries<EntityLockData>()
                    .FirstOrDefault(e => e.State == EntityState.Added && e.Entity.RootId == source.Value)?
                    .Entity;
            }

            if(lockData == null)
            {
                return null;
            }

            return EntityLock.Factory.Load(lockData.GetSnapshot());
        }

        /// <summary>
        /// The change-tracker fallback runs only when the database returns no rows at all. For
        /// example, if root A is saved and root B is only added, just A's lock is returned. A null
        /// element in roots fails when its Value is read.
        /// </summary>
        public async Task<IEnumerable<EntityLock>> FindByRootAsync(LockAggregateType type, params EntityId[] roots)
        {
            if(roots == null)
            {
                throw new ArgumentNullException(nameof(roots));
            }

            // Raw values are collected into an array so that Contains can be translated into a
            // database set filter.
            var filter = roots.Select(r => r.Value).ToArray();
            
            var lockData = await Context.EntityLockSet
                .Include(l => l.PBSLockObjects)
                .Include(l => l.TaskLockObjects)
                .Include(l => l.ResourceAliasLockObjects)
                .Include(l => l.ResourceEstimateLockObjects)
                .Include(l => l.TravelLockObjects)
                .Include(l => l.TravelEstimateLockObjects)
                .Include(l => l.User)
                .Where(l => filter.Contains(l.RootId))
                .ToArrayAsync();

            if(lockData.Length == 0)
            {
                lockData = Context.ChangeTracker.Entries<EntityLockData>()
                    .Where(e => e.State == EntityState.Added && filter.Contains(e.Entity.RootId))
                    .Select(e => e.Entity)
                    .ToArray();
            }

            if(lockData.Length == 0)
            {
                return new EntityLock[0];
            }

            var result = new EntityLock[lockData.Length];
            for (int i = 0; i < lockData.Length; i++)
            {
                result[i] = EntityLock.Factory.Load(lockData[i].GetSnapshot());
            }

            return result;
        }

        /// <summary>
        /// Matches on UserId against the user's id value. There is no change-tracker fallback, so
        /// only saved locks are returned, and an empty array is returned when none match.
        /// </summary>
        public async Task<IEnumerable<EntityLock>> FindByUserAsync(User user)
        {
            if (user == null)
                throw new ArgumentNullException(nameof(user));


            var lockData = await Context.EntityLockSet
                .Include(l => l.PBSLockObjects)
                .Include(l => l.TaskLockObjects)
                .Include(l => l.ResourceAliasLockObjects)
                .Include(l => l.ResourceEstimateLockObjects)
                .Include(l => l.TravelLockObjects)
                .Include(l => l.TravelEstimateLockObjects)
                .Include(l => l.User)
                .Where(l => l.UserId == user.Id.Value)
                .ToArrayAsync();

            if(lockData.Length == 0)
            {
                return new EntityLock[0];
            }

            var result = new EntityLock[lockData.Length];
            for(int i = 0; i < lockData.Length; i++)
            {
                result[i] = EntityLock.Factory.Load(lockData[i].GetSnapshot());
            }

            return result;
        }

        /// <summary>
        /// Selects every saved lock with the given ProposalId, loaded with the same includes as the
        /// other lookups. Unsaved locks are not returned.
        /// </summary>
        public async Task<IEnumerable<EntityLock>> FindByProposalAsync(EntityId proposal)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));


            var lockData = await Context.EntityLockSet
                .Include(l => l.PBSLockObjects)
                .Include(l => l.TaskLockObjects)
                .Include(l => l.ResourceAliasLockObjects)
                .Include(l => l.ResourceEstimateLockObjects)
                .Include(l => l.TravelLockObjects)
                .Include(l => l.TravelEstimateLockObjects)
                .Include(l => l.User)
                .Where(l => l.ProposalId == proposal.Value)
                .ToArrayAsync();

            if (lockData.Length == 0)
            {
                return new EntityLock[0];
            }

            var result = new EntityLock[lockData.Length];
            for (int i = 0; i < lockData.Length; i++)
            {
                result[i] = EntityLock.Factory.Load(lockData[i].GetSnapshot());
            }

            return result;
        }

        /// <summary>
        /// Builds lock info for a batch of aggregates of a single kind. An empty batch returns an
        /// empty collection before any type check, so an empty array never triggers the type errors
        /// below.
        /// </summary>
        public async Task<LockInfoCollection> ResolveLockInfoCollectionAsync(params AggregateRoot[] aggregates)
        {
            if(aggregates == null)
            {
                throw new ArgumentNullException(nameof(aggregates));
            }

            if(aggregates.Length == 0)
            {
                return new LockInfoCollection(new ILockInfo[0]);
            }

            var aggregatesType = aggregates.First().GetType();
            // The comparison uses exact runtime types. A derived instance mixed with instances of
            // its base type is therefore rejected.
            if(aggregates.Any(a => a.GetType() != aggregatesType))
            {
                throw new InvalidOperationException("Invalid Aggregates");
            }

            // A null result means the aggregate type has no lock mapping, and such a type is
            // refused rather than queried.
            var lockAggregateType = LockHelpers.AggregateType.GetType(aggregatesType);
            
            if(lockAggregateType == null)
            {
                throw new InvalidOperationException("Aggregate type not supported");
            }

            var filter = aggregates.Select(a => a.Id.Value).ToArray();
            // Each lock aggregate type has its own resolver, which runs its query against this
            // context using only the raw id values.
            var resolver = LockDataResolverHelpers.GetResolver(lockAggregateType.Value);

            var result = await resolver.ResolveLocksAsync(filter, this.Context);
            return new LockInfoCollection(result);
        }

        /// <summary>
        /// Works like the aggregate overload, except the caller supplies the type directly, so no
        /// runtime type check is performed on the ids.
        /// </summary>
        public async Task<LockInfoCollection> ResolveLockInfoCollectionAsync(LockAggregateType type, params EntityId[] ids)
        {
            if(ids == null)
            {
                throw new ArgumentNullException(nameof(ids));
            }

            if(ids.Length == 0)
            {
                return new LockInfoCollection(new ILockInfo[0]);
            }

            var filter = ids.Select(i => i.Value).ToArray();
            var resolver = LockDataResolverHelpers.GetResolver(type);

            var result = await resolver.ResolveLocksAsync(filter, this.Context);
            return new LockInfoCollection(result);
        }

        /// <summary>
        /// The snapshot is converted to a lock row and staged as Added. Until the context is saved,
        /// that staged entry is what the FindByRootAsync fallbacks pick up.
        /// </summary>
        public async Task CreateAsync(EntityLock @lock)
        {
            if (@lock == null)
                throw new ArgumentNullException(nameof(@lock));


            await Context.EntityLockSet.AddAsync(DataHelper.GetEntityLockData(@lock.GetSnapshot()));
        }

        /// <summary>
        /// Only the user name is written back, and only for locks whose user info is embedded. The
        /// rows are loaded as tracked entities, so the assignment is persisted when the context is
        /// saved.
        /// </summary>
        public async Task UpdateAsync(IEnumerable<EntityLock> locks)
        {
            if (locks == null)
                throw new ArgumentNullException(nameof(locks));

            if (!locks.Any())
                return;

            var ids = locks.Select(l => l.Id.Value).ToArray();

            // Ids that have no stored row are skipped without error. For example, if locks hold
            // ids 1 and 2 and only row 1 exists, the loop runs once.
            var toUpdate = await Context.EntityLockSet.Where(l => ids.Contains(l.Id)).ToArrayAsync();

            for (int i = 0; i < toUpdate.Length; i++)
            {
                var dto = toUpdate[i];

                var l = locks.FirstOrDefault(l => l.Id.Value == dto.Id);
                // Each loaded row came from an id in locks, so a match is expected here. The
                // exception guards that rule.
                if (l == null)
                    throw new InvalidOperationException("Missing lock");

                if(l.UserInfo.IsEmbeded)
                {
                    dto.UserName = l.UserInfo.UserName.Value;
                }
            }
        }

        /// <summary>
        /// Loads the stored row with all of its includes. Child lock-object rows are removed
        /// explicitly before the lock row itself is removed.
        /// </summary>
        public async Task DeleteAsync(EntityLock @lock)
        {
            if (@lock == null)
                throw new ArgumentNullException(nameof(@lock));

            var data = await Context.EntityLockSet
                .Include(l => l.PBSLockObjects)
                .Include(l => l.TaskLockObjects)
                .Include(l => l.ResourceAliasLockObjects)
                .Include(l => l.ResourceEstimateLockObjects)
                .Include(l => l.TravelLockObjects)
                .Include(l => l.TravelEstimateLockObjects)
                .Include(l => l.User)
                .SingleOrDefaultAsync(l => l.Id == @lock.Id.Value);

            if(data == null)
            {
                // Already deleted
                return;
            }

            DeleteLockObjects(@lock);
            Context.EntityLockSet.Remove(data);
        }

        /// <summary>
        /// Stages removal of the rows in all six lock-object sets whose LockId matches. The PBS
        /// query is materialized first, while each other query is enumerated by RemoveRange, so
        /// each one runs its own database read.
        /// </summary>
        private void DeleteLockObjects(EntityLock @lock)
        {
            var pbsLocks = Context.PBSLockSet.Where(p => p.LockId == @lock.Id.Value).ToArray();
            Context.PBSLockSet.RemoveRange(pbsLocks);

            var taskLocks = Context.TaskLockSet.Where(t => t.LockId == @lock.Id.Value);
            Context.TaskLockSet.RemoveRange(taskLocks);

            var aliasLocks = Context.ResourceAliasLockSet.Where(a => a.LockId == @lock.Id.Value);
            Context.ResourceAliasLockSet.RemoveRange(aliasLocks);

            var resourceEstimateLocks = Context.ResourceEstimateLockSet.Where(e => e.LockId == @lock.Id.Value);
            Context.ResourceEstimateLockSet.RemoveRange(resourceEstimateLocks);

            var travelLocks = Context.TravelLockSet.Where(t => t.LockId == @lock.Id.Value);
            Context.TravelLockSet.RemoveRange(travelLocks);

            var travelEstimateLocks = Context.TravelEstimateLockSet.Where(t => t.LockId == @lock.Id.Value);
            Context.TravelEstimateLockSet.RemoveRange(travelEstimateLocks);
        }
    }
}
