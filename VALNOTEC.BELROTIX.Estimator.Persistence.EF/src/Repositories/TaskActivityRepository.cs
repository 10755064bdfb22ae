/*
 * Loads, caches and creates task activity feeds, updates them and removes their notifications, all
 * through an EF Core context. The read methods turn stored rows into domain feeds. Each builds a
 * snapshot with DataHelper and resolves user ids to names through a user cache that is filled
 * lazily from the user set. The feed factory then builds the feed from that snapshot. Callers may
 * pass feed and user caches that outlive one call, so repeated lookups skip the database; when
 * none is passed, a fresh cache lives only for that call. The commands only stage changes on the
 * context, and nothing here saves them.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Represents the repository for task activity feeds.
    /// </summary>
    public class TaskActivityRepository : BaseContextProvider, ITaskActivityRepository
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <c>TaskActivityRepository</c> type using the specified database context.
        /// </summary>
        public TaskActivityRepository(EstimatorDatabaseContext context) : base(context) { }

        #endregion

        #region Queries

        /// <summary>
        /// Returns true if a <c>TaskActivityFeed</c> instance with the specified source exists.
        /// </summary>
        /// <returns>True if the task activity feed exists; otherwise false.</returns>                
        public virtual async Task<bool> ExistsAsync(EntityId source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            // The match is on the task key, not the feed's own id, so a source here is the task
            // whose activity the feed records.
            return await Context.TaskActivitySet.AnyAsync(p => p.TaskId == source.Value);
        }

        /// <summary>
        /// Returns a <c>TaskActivityFeed</c> instance which has the specified identifier.
        /// </summary>
        /// <returns>A <c>TaskActivityFeed</c> if found, otherwise <code>NULL</code>.</returns>        
        public virtual async Task<TaskActivityFeed> FindByAsync(EntityId id)
        {
            // No caches are passed, so each call starts with empty caches and cannot reuse results
            // from earlier lookups.
            return await FindByAsync(id, null, null);
        }

        /// <summary>
        /// Returns a <c>TaskActivityFeed</c> instance which has the specified identifier.
        /// </summary>
        /// <returns>A <c>TaskActivityFeed</c> if found, otherwise <code>NULL</code>.</returns>        
        public virtual async Task<TaskActivityFeed> FindByAsync(EntityId id, ITaskActivityFeedCache cache = null, IUserCache userCache = null)
        {
            if (id == null) throw new ArgumentNullException(nameof(id));

            // A cache created here is local to this call, so its entries are discarded once the
            // method returns.
            if (cache == null) cache = new TaskActivityFeedCache();

            // The cache is keyed by feed id, and a hit returns with no database work, even if the
            // stored row has changed since it was cached.
            if (cache.Exists(id))
            {
                return cache[id].Data;
            }

            // FindAsync returns null when no row has this id. When the tracked entity lacks
            // followers or its task, it also loads those along with the breakdown structure.
            var data = await FindAsync(id);

            if (data == null)
            {
                return null;
            }

            // The callback maps each user id to a name. The user cache is created on first use,
            // and because the closure reassigns the parameter, a cache created here is not visible
            // to the caller.
            var snapshot = await DataHelper.GetSnapshotAsync(data, async userId =>
            {
                if (userCache == null) userCache = new UserCache();
                if (userCache.Exists(userId)) return userCache[userId].Name;

                // SingleAsync throws if no user row has the id, so a feed that refers to an
                // unknown user fails the whole lookup.
                var user = await Context.UserSet.Where(u => u.Id == userId.Value).SingleAsync();
                userCache.Add(userId, User.Factory.CreateFrom(DataHelper.GetSnapshot(user)));
                return userCache[userId].Name;
            });
            
            // ProposalId is read from the task's breakdown structure, which FindAsync includes. It
            // tags the entry so FindByProposalAsync can later answer from this cache.
            cache.Add(new EntityId(data.Id), new TaskActivityFeedInfo { ProposalId = new EntityId( data.Task.ProposalBreakdownStructure.ProposalDataId), Data = TaskActivityFeed.Factory.CreateFrom(snapshot) });

            // The result is read back through the cache under the feed id, which is the id that
            // was just added.
            return cache[id].Data;
        }

        /// <summary>
        /// Returns a <c>TaskActivityFeed</c> instance with the specified source.
        /// </summary>
        /// <returns>A <c>TaskActivityFeed</c> if found, otherwise <c>null</c>.</returns>
        public virtual async Task<TaskActivityFeed> FindBySourceAsync(EntityId source, ITaskActivityFeedCache cache = null, IUserCache userCache = null)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));

            if (cache == null) cache = new TaskActivityFeedCache();
            // This is a scan over the cached entries for a feed whose Source matches, because
            // entries are keyed by feed id rather than by source.
            var cacheInfo = cache.Find(e => e.Value.Data.Source == source);
            if (cacheInfo != null)
            {
                return cacheInfo.Data;
            }

            // FindByTaskAsync first looks among entities the context already tracks, and only then
            // queries by task id.
            var data = await FindByTaskAsync(source);

            if (data == null)
            {
                return null;
            }

            var snapshot = await DataHelper.GetSnapshotAsync(data, async userId =>
            {
                if (userCache == null) userCache = new UserCache();
                if (userCache.Exists(userId)) return userCache[userId].Name;

                var user = await Context.UserSet.Where(u => u.Id == userId.Value).SingleAsync();
                userCache.Add(userId, User.Factory.CreateFrom(DataHelper.GetSnapshot(user)));
                return userCache[userId].Name;
            });


            // The entry is stored under the feed id, not the source, which is why the return below
            // searches by source again.
            cache.Add(new EntityId(data.Id), new TaskActivityFeedInfo { ProposalId = new EntityId(data.Task.ProposalBreakdownStructure.ProposalDataId), Data = TaskActivityFeed.Factory.CreateFrom(snapshot) });

            // The entry added just above has this source, so the search finds it.
            return cache.Find(e => e.Value.Data.Source == source).Data;
        }

        /// <summary>
        /// Returns a collection of <c>TaskActivityFeed</c> instances belonging to the specified proposal.
        /// </summary>
        /// <returns>A collection of <c>TaskActivityFeed</c> instances.</returns>
        public virtual async Task<IEnumerable<TaskActivityFeed>> FindByProposalAsync(EntityId proposalId, ITaskActivityFeedCache cache = null, IUserCache userCache = null)
        {
            if (proposalId == null) throw new ArgumentNullException(nameof(proposalId));

            if (cache == null) cache = new TaskActivityFeedCache();

            // If any cached feed belongs to this proposal, the whole proposal is treated as loaded
            // and no query runs. The result is the cached elements tagged with this proposal.
            if (cache.Any(e => e.Value.ProposalId == proposalId))
            {
                return cache.Elements.Where(e => e.ProposalId == proposalId).Select(e => e.Data);
            }

            // One untracked query loads every feed whose task belongs to the proposal, together
            // with the task, its breakdown structure and the followers.
            var caches = await Context.TaskActivitySet
            .AsNoTracking()
            .Include(a => a.Task)
            .ThenInclude(t => t.ProposalBreakdownStructure)
            .Include(a => a.Followers)
            .Where(t => t.Task.ProposalBreakdownStructure.ProposalDataId == proposalId.Value).ToListAsync();

            // A single resolver is shared by every feed in the loop, so each distinct user is
            // queried at most once while the same user cache is in use.
            Func<EntityId, Task<StandardName>> resolveUser = async userId =>
            {
                if (userCache == null) userCache = new UserCache();
                if (userCache.Exists(userId)) return userCache[userId].Name;

                var user = await Context.UserSet.Where(u => u.Id == userId.Value).SingleAsync();
                userCache.Add(userId, User.Factory.CreateFrom(DataHelper.GetSnapshot(user)));
                return userCache[userId].Name;
            };

            var feeds = new List<TaskActivityFeed>();
            // The snapshots are awaited one at a time because the resolver queries the same
            // context, and EF Core does not allow two operations on one context at once.
            foreach (var f in caches)
            {
                var snapshot = await DataHelper.GetSnapshotAsync(f, resolveUser);
                feeds.Add(TaskActivityFeed.Factory.CreateFrom(snapshot));
            }
            // Every new entry is tagged with this proposal. When the query finds no feeds, nothing
            // is cached, so a later call queries again.
            cache.AddRange( feeds.Select(f => new KeyValuePair<EntityId, TaskActivityFeedInfo>(f.Id, new TaskActivityFeedInfo { ProposalId = proposalId, Data = f})));

            // This returns a deferred query over the cache, which reflects the cache's contents at
            // the time it is enumerated.
            return cache.Elements.Where(e => e.ProposalId == proposalId).Select(e => e.Data);

        }

        /// <summary>
        /// Returns a collection of <c>TaskActivityFeed</c> and <c>Task</c> instances filtered by the specified tasks.
        /// </summary>        
        /// <returns>A collection of <c>TaskActivityFeed</c> instances.</returns>
        public virtual async Task<IEnumerable<Tuple<TaskActivityFeed, Domain.ProposalManagement.Model.Task>>> FindByTasksAsync(IEnumerable<Domain.ProposalManagement.Model.Task> tasks)
        {
            if (tasks == null) throw new ArgumentNullException(nameof(tasks));

            var result = new List<Tuple<TaskActivityFeed, Domain.ProposalManagement.Model.Task>>();
            // Count() enumerates the input; an empty sequence returns an empty list without
            // touching the database.
            if (tasks.Count() == 0) return result;

            var ids = tasks.Select(t => t.Id.Value);
            // ToDictionary throws if two tasks share an id. The dictionary pairs each stored feed
            // with its task by TaskId.
            var taskData = tasks.ToDictionary(pbs => pbs.Id.Value);

            // The query is untracked and has no includes, so the Task and Followers navigations of
            // these rows are not loaded.
            var activities = await Context.TaskActivitySet
                .AsNoTracking()
                .Where(a => ids.Any(id => id == a.TaskId))
                .ToListAsync();
            foreach (var a in activities)
                {
                    
                    // No user-name resolver is passed here, unlike in the other read paths.
                    var snapshot = await DataHelper.GetSnapshotAsync(a, null);
                    // Only tasks that have a stored feed appear in the result; tasks with no feed
                    // are left out.
                    result.Add(new Tuple<TaskActivityFeed, Domain.ProposalManagement.Model.Task>(TaskActivityFeed.Factory.CreateFrom(snapshot), taskData[a.TaskId]));
                }

            return result;
        }

        #endregion

        #region Commands        

        /// <summary>
        /// Creates a new activity in the repository.
        /// </summary>
        /// <param name="feed">The activity to create in the repository.</param>        
        public virtual void Create(TaskActivityFeed feed)
        {
            if (feed == null) throw new ArgumentNullException(nameof(feed));
            // The row is staged as Added and reaches the database only when the context saves.
            Context.TaskActivitySet.Add(DataHelper.GetData(feed.GetSnapshot()));
        }

        public void CreateBatch(IEnumerable<TaskActivityFeed> feeds)
        {
            if (feeds == null) throw new ArgumentNullException(nameof(feeds));
            // The Select is deferred; AddRange enumerates it once, converting each feed to a data
            // row.
            var datas = feeds.Select(f => DataHelper.GetData(f.GetSnapshot()));
            Context.TaskActivitySet.AddRange(datas);
        }

        /// <summary>
        /// Deletes the notifications of an existing collection of activity feeds in the repository.
        /// </summary>
        /// <param name="feeds">The collection of activity feeds whose notifications are deleted.</param>
        public virtual Task DeleteAsync(IEnumerable<TaskActivityFeed> feeds)
        {
            if (feeds == null) throw new ArgumentNullException(nameof(feeds));

            // An empty input returns a completed task without building a notification query.
            if(feeds.Count() == 0) return Task.CompletedTask;
            
            
            // The work runs synchronously, so the returned task is always already completed.
            DeleteNotifications(feeds);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Updates an existing activity in the repository.
        /// </summary>
        /// <param name="feed">The activity to update in the repository.</param>
        public virtual void Update(TaskActivityFeed feed)
        {
            if (feed == null) throw new ArgumentNullException(nameof(feed));
            // Find returns the tracked row, and Map copies the snapshot onto it, so change
            // tracking records the differences for the next save.
            DataHelper.Map(Find(feed.Id), feed.GetSnapshot());
        }

        private void DeleteNotifications(IEnumerable<TaskActivityFeed> feeds)
        {
            var ids = feeds.Select(f => f.Id.Value);

            // The filter keeps only notifications of the Task activity type, so notifications of
            // other activity types that carry the same feed id are left untouched.
            var notifications = Context.NotificationSet
                .Where(n => ids.Any(id => id == n.ActivityFeedId)
                && n.ActivityType == Data.Collaboration.ActivityType.Task);

            // RemoveRange enumerates the query, loading the matching notifications and marking
            // each as Deleted.
            Context.NotificationSet.RemoveRange(notifications);
        }

        #endregion
        /// <summary>
        /// DbSet.Find checks the change tracker before querying. If the entity it returns lacks
        /// followers or its task, a second query reloads it with those navigations and the task's
        /// breakdown structure.
        /// </summary>
        private TaskActivityFeedData Find(EntityId id)
        {
            var data = Context.TaskActivitySet.Find(id.Value);
            if (data.Followers == null || data.Task == null)
            {
                data = Context.TaskActivitySet
                .Include(a => a.Followers)
                .Include(a => a.Task)
                .ThenInclude(t => t.ProposalBreakdownStructure)
                .Single(a => a.Id.Equals(id.Value));
            }

            return data;
        }

        /// <summary>
        /// This is the async counterpart of Find; unlike Find, it returns null when no row has the
        /// id.
        /// </summary>
        private async Task<TaskActivityFeedData> FindAsync(EntityId id)
        {
            var data = await Context.TaskActivitySet.FindAsync(id.Value);
            // The null check keeps a missing row from reaching the include query and simply
            // returns null.
            if (data != null && (data.Followers == null || data.Task == null))
            {
                data = await Context.TaskActivitySet
                .Include(a => a.Followers)
                .Include(a => a.Task)
                .ThenInclude(t => t.ProposalBreakdownStructure)
                .SingleOrDefaultAsync(a => a.Id.Equals(id.Value));
            }

            return data;
        }

        private async Task<TaskActivityFeedData> FindByTaskAsync(EntityId id)
        {
            // Tracked feeds are searched by TaskId first. SingleOrDefault throws if two tracked
            // feeds share the task.
            var task = Context.ChangeTracker.Entries<TaskActivityFeedData>().SingleOrDefault(e => e.Entity.TaskId == id.Value);
            if (task != null)
            {
                return await FindAsync(task.Entity.Id);
            }
            else
            {
                // When no tracked feed matches, the database is queried with the same includes,
                // returning null when no feed has this task.
                return await Context.TaskActivitySet
                .Include(a => a.Task)
                .ThenInclude(t => t.ProposalBreakdownStructure)
                .Include(a => a.Followers)
                .SingleOrDefaultAsync(a => a.TaskId.Equals(id.Value));
            }
        }

        /// <summary>
        /// The explicit interface member casts the general cache to ITaskActivityFeedCache, which
        /// throws for a cache of any other type. A null cache passes through and leads to a fresh
        /// cache.
        /// </summary>
        Task<TaskActivityFeed> IActivityFeedRepository<TaskActivityFeed, TaskActivitySnapshot>.FindByAsync(EntityId id, IActivityFeedCache cache, IUserCache userCache)
        {
            return FindByAsync(id, (ITaskActivityFeedCache)cache, userCache);
        }

        Task<TaskActivityFeed> IActivityFeedRepository<TaskActivityFeed, TaskActivitySnapshot>.FindBySourceAsync(EntityId source, IActivityFeedCache cache, IUserCache userCache)
        {
            return FindBySourceAsync(source, (ITaskActivityFeedCache)cache, userCache);
        }
    }

}
