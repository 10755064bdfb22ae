/*
 * Loads, caches, creates, updates and cleans up activity feeds attached to proposal breakdown
 * structures, converting between EF data rows and domain feeds through snapshots built by
 * DataHelper. The read methods share one pattern: check the caller's feed cache, query Context on
 * a miss, and turn each row into a snapshot while resolving user names through a local ResolveUser
 * function backed by a user cache. They then store the built feed in the cache and return it from
 * there. Write methods only stage changes on Context and never call SaveChanges here. Two walks
 * over the structure tree use a pair of stacks to visit children before their parent: one lists
 * activity feeds and one gathers structures whose notifications are removed.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Task = System.Threading.Tasks.Task;
    using Domain.Collaboration.Model;
    using Domain.ProposalManagement.Model;
    using Domain.UserManagement.Model;
    using SharedKernel.ValueObjects;
    using DataModel;
    using Data.Collaboration;
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// Inherits Context from BaseContextProvider; every query and staged change in this class goes
    /// through that one EstimatorDatabaseContext.
    /// </summary>
    public class ProposalBreakdownStructureActivityRepository : BaseContextProvider, IProposalBreakdownStructureActivityRepository
    {
        public ProposalBreakdownStructureActivityRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual async Task<bool> ExistsAsync(
            EntityId source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // A feed exists for a structure when any row's PBSId equals the given value, so source
            // is a structure id, not a feed id.
            return await Context.PBSActivitySet.AnyAsync(p => p.PBSId == source.Value);
        }

        public virtual async Task<ProposalBreakdownStructureActivityFeed> FindByAsync(
            EntityId id)
        {
            // Passing null caches makes the overload below create fresh caches, so nothing found
            // here is reused by later calls.
            return await FindByAsync(id, null, null);
        }

        public virtual async Task<ProposalBreakdownStructureActivityFeed> FindByAsync(
            EntityId id,
            IProposalBreakdownStructureActivityFeedCache cache = null,
            IUserCache userCache = null)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            // A missing cache is replaced by a new empty one; a caller-supplied cache lets
            // repeated lookups in one unit of work skip the database.
            cache = cache ?? new ProposalBreakdownStructureActivityFeedCache();

            if (cache.Exists(id))
            {
                return cache[id].Data;
            }

            // FindAsync returns null when no row has this id, and this method then returns null
            // without touching the cache.
            var data = await FindAsync(id);

            if (data == null)
            {
                return null;
            }

            // Resolves a user's name for the snapshot and creates the user cache on first use, so
            // each user is queried once per cache; SingleAsync throws if no user row has that id.
            async Task<StandardName> ResolveUser(EntityId userId)
            {
                userCache = userCache ?? new UserCache();

                if (userCache.Exists(userId))
                {
                    return userCache[userId].Name;
                }

                var user = await Context.UserSet.Where(u => u.Id == userId.Value).SingleAsync();

                userCache.Add(userId, User.Factory.CreateFrom(DataHelper.GetSnapshot(user)));

                return userCache[userId].Name;
            }

            var snapshot = await DataHelper.GetSnapshotAsync(data, ResolveUser);

            // The entry also keeps the proposal id taken from the loaded PBS navigation, which
            // FindByProposalAsync later filters on.
            cache.Add(id, new PBSActivityFeedInfo
            {
                ProposalId = data.PBS.ProposalDataId,
                Data = ProposalBreakdownStructureActivityFeed.Factory.CreateFrom(snapshot)
            });

            return cache[id].Data;
        }

        public virtual async Task<ProposalBreakdownStructureActivityFeed> FindBySourceAsync(
            EntityId source,
            IProposalBreakdownStructureActivityFeedCache cache = null,
            IUserCache userCache = null)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            cache = cache ?? new ProposalBreakdownStructureActivityFeedCache();

            // The cache is keyed by feed id, so a lookup by source has to scan the entries for one
            // whose feed Source matches.
            var info = cache.Find(e => e.Value.Data.Source == source);

            if (info != null)
            {
                return info.Data;
            }

            // FindByPBSAsync prefers a row already tracked by the context, so unsaved changes to
            // it are seen.
            var data = await FindByPBSAsync(source);
            if (data == null)
            {
                return null;
            }

            async Task<StandardName> ResolveUser(EntityId userId)
            {
                userCache = userCache ?? new UserCache();

                if (userCache.Exists(userId))
                {
                    return userCache[userId].Name;
                }

                var user = await Context.UserSet.Where(u => u.Id == userId.Value).SingleAsync();

                userCache.Add(userId, User.Factory.CreateFrom(DataHelper.GetSnapshot(user)));

                return userCache[userId].Name;
            }

            var snapshot = await DataHelper.GetSnapshotAsync(data, ResolveUser);

            // Stored under the feed row's own id, the same key FindByAsync uses, then read back by
            // the same Source match as above.
            cache.Add(new EntityId(data.Id), new PBSActivityFeedInfo
            {
                ProposalId = data.PBS.ProposalDataId,
                Data = ProposalBreakdownStructureActivityFeed.Factory.CreateFrom(snapshot)
            });

            return cache.Find(e => e.Value.Data.Source == source).Data;
        }

        public virtual async Task<IEnumerable<ProposalBreakdownStructureActivityFeed>> FindByProposalAsync(
            EntityId proposalId,
            IProposalBreakdownStructureActivityFeedCache cache = null,
            IUserCache userCache = null)
        {
            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            cache = cache ?? new ProposalBreakdownStructureActivityFeedCache();

            // If the cache holds any feed of this proposal, the cached feeds of this proposal are
            // returned.
            if (cache.Any(e => e.Value.ProposalId == proposalId))
            {
                // A partly filled cache is returned as is: if FindByAsync cached only one feed of
                // this proposal, only that one feed comes back.
                return cache.Elements.Where(e => e.ProposalId == proposalId).Select(e => e.Data);
            }

            // AsNoTracking reads rows without attaching them, and Followers are included for the
            // snapshot; the query runs only at ToListAsync below.
            var cmd = Context.PBSActivitySet.AsNoTracking()
                .Include(p => p.Followers)
                .Where(p => p.PBS.ProposalDataId == proposalId.Value)
                .Select(p => p);

            async Task<StandardName> ResolveUser(EntityId userId)
            {
                userCache = userCache ?? new UserCache();

                if (userCache.Exists(userId))
                {
                    return userCache[userId].Name;
                }

                var user = await Context.UserSet.Where(u => u.Id == userId.Value).SingleAsync();

                userCache.Add(userId, User.Factory.CreateFrom(DataHelper.GetSnapshot(user)));

                return userCache[userId].Name;
            }

            var data = await cmd.ToListAsync();
            var feeds = new List<ProposalBreakdownStructureActivityFeed>();

            // Awaiting each snapshot in turn keeps ResolveUser's queries from running concurrently
            // on the one context, which EF Core does not allow.
            foreach (var d in data)
            {
                var snapshot = await DataHelper.GetSnapshotAsync(d, ResolveUser);

                feeds.Add(ProposalBreakdownStructureActivityFeed.Factory.CreateFrom(snapshot));
            }

            // Every new feed is cached under its own id with the requested proposal id, so a
            // second call for this proposal takes the cached branch.
            cache.AddRange(feeds.Select(f => new KeyValuePair<EntityId, PBSActivityFeedInfo>(f.Id, new PBSActivityFeedInfo
            {
                ProposalId = proposalId,
                Data = f
            })));

            // Returns the cached feeds of this proposal.
            return cache.Elements.Where(e => e.ProposalId == proposalId).Select(e => e.Data);
        }

        public virtual async Task<IEnumerable<Tuple<ProposalBreakdownStructureActivityFeed, ProposalBreakdownStructure>>> FindByPBSListAsync(
            IEnumerable<ProposalBreakdownStructure> pbsList)
        {
            if (pbsList == null)
            {
                throw new ArgumentNullException(nameof(pbsList));
            }

            var results = new List<Tuple<ProposalBreakdownStructureActivityFeed, ProposalBreakdownStructure>>();

            // An empty list returns an empty result without querying.
            if (pbsList.Count() == 0)
            {
                return results;
            }

            var ids = pbsList.Select(pbs => pbs.Id.Value);
            // ToDictionary throws if two structures in the list share an id; the dictionary pairs
            // each loaded row back with its structure by PBSId.
            var pbsData = pbsList.ToDictionary(pbs => pbs.Id.Value);
            // ids.Any becomes a membership test on PBSId; structures without a feed add no tuple,
            // so the result can be shorter than the input.
            var cmd = Context.PBSActivitySet.AsNoTracking().Where(a => ids.Any(id => id == a.PBSId));

            foreach (var a in await cmd.ToListAsync())
            {
                // No user resolver is passed here, and none of these feeds are put in any cache.
                var snapshot = await DataHelper.GetSnapshotAsync(a, null);
                results.Add(new Tuple<ProposalBreakdownStructureActivityFeed, ProposalBreakdownStructure>(
                    ProposalBreakdownStructureActivityFeed.Factory.CreateFrom(snapshot),
                    pbsData[a.PBSId]));
            }

            return results;
        }

        public virtual void Create(
            ProposalBreakdownStructureActivityFeed feed)
        {
            if (feed == null)
            {
                throw new ArgumentNullException(nameof(feed));
            }

            // The row is only added to the context; it is written when the context saves.
            var data = DataHelper.GetData(feed.GetSnapshot());

            Context.PBSActivitySet.Add(data);
        }

        public virtual void CreateBatch(
            IEnumerable<ProposalBreakdownStructureActivityFeed> feeds)
        {
            if (feeds == null)
            {
                throw new ArgumentNullException(nameof(feeds));
            }

            // Select is lazy; AddRange enumerates it, converting each feed at that point.
            var data = feeds.Select(f => DataHelper.GetData(f.GetSnapshot()));

            Context.PBSActivitySet.AddRange(data);
        }

        public virtual Task DeleteAsync(
            IEnumerable<ProposalBreakdownStructureActivityFeed> feeds)
        {
            if (feeds == null)
            {
                throw new ArgumentNullException(nameof(feeds));
            }

            // An empty set returns at once and skips the structure query.
            if (feeds.Count() == 0)
            {
                return Task.CompletedTask;
            }

            // Only notifications tied to the feeds' structures and their descendants are marked
            // for removal; the feed rows themselves stay in the context.
            DeleteNotifications(feeds);

            return Task.CompletedTask;
        }

        public virtual void Update(
            ProposalBreakdownStructureActivityFeed feed)
        {
            if (feed == null)
            {
                throw new ArgumentNullException(nameof(feed));
            }

            // Find returns a tracked row with Followers and PBS loaded, so DataHelper.Map works on
            // the entity the change tracker watches and its edits are picked up when the context
            // saves.
            var current = Find(feed.Id);

            var original = feed.GetSnapshot();

            DataHelper.Map(current, original);
        }

        public virtual IEnumerable<ActivityFeedInfo> FindHierarchicalActivityFeeds(
            ProposalBreakdownStructureActivityFeed feed,
            IProposalBreakdownStructureActivityFeedCache cache = null,
            IUserCache userCache = null)
        {
            // Walks the subtree under the feed's source structure children first: pbsListToCheck
            // is the work stack, and pbsListChecked remembers which parents already had their
            // children pushed.
            var pbsListToCheck = new Stack<ProposalBreakdownStructureData>();
            var pbsListChecked = new Stack<ProposalBreakdownStructureData>();

            // Single throws if no structure has the feed's Source id; as this is an iterator, the
            // query runs only when the caller starts enumerating.
            var root = Context.ProposalBreakdownStructureSet
                .Include(p => p.Children)
                .Include(p => p.Activities)
                .Where(p => p.Id == feed.Source.Value)
                .Single();

            pbsListToCheck.Push(root);

            while (pbsListToCheck.Any())
            {
                var item = pbsListToCheck.Peek();

                var children = item.Children;

                // Children that were not loaded are fetched by re-reading this structure with its
                // Children and Activities included.
                children = children ?? Context.ProposalBreakdownStructureSet
                    .Include(p => p.Children)
                    .Include(p => p.Activities)
                    .Where(p => p.Id == item.Id)
                    .Single()
                    .Children;

                if (children.Any())
                {
                    // Example with root R and leaf children A and B: R is seen first, pushed to
                    // pbsListChecked, and its children are stacked; A and B are emitted and
                    // popped; R is peeked again, is now on top of pbsListChecked, is popped there
                    // and falls through to be emitted after A and B.
                    if (StackHelper.PeekOrDefault(pbsListChecked) != item)
                    {
                        pbsListChecked.Push(item);

                        StackHelper.PushReverse(
                            pbsListToCheck,
                            children.ToList());

                        continue;
                    }
                    else
                    {
                        pbsListChecked.Pop();
                    }
                }

                // A structure with no loaded activity ends the whole enumeration, not just this
                // item, so later structures are not visited.
                if (item.Activities == null || !item.Activities.Any())
                {
                    yield break;
                }

                // Single expects exactly one PBS activity per structure and throws if more are
                // loaded.
                var activity = item.Activities.Single();

                yield return new ActivityFeedInfo(activity.Id, ActivityType.PBS);

                // The structure's task activity feeds follow right after its own feed.
                foreach (var taskAcitivity in FindTaskActivityFeeds(item))
                {
                    yield return taskAcitivity;
                }

                // Removing the item only after it is emitted lets the next Peek reach its next
                // sibling or its parent.
                pbsListToCheck.Pop();
            }
        }

        private IEnumerable<ActivityFeedInfo> FindTaskActivityFeeds(
           ProposalBreakdownStructureData pbs)
        {
            // Joins the structure's tasks to their task activity rows; the query is lazy and runs
            // when the foreach above enumerates it.
            return Context.TaskSet
                     .Where(p => p.ProposalBreakdownStructureId == pbs.Id)
                     .Join(Context.TaskActivitySet,
                         t => t.Id,
                         a => a.TaskId,
                         (t, a) => a)
                     .Select(a => new ActivityFeedInfo(a.Id, ActivityType.Task));
        }

        private void DeleteNotifications(IEnumerable<ProposalBreakdownStructureActivityFeed> feeds)
        {
            // The feeds' Source values are structure ids, which seed the tree walk below.
            var ids = feeds.Select(f => f.Source.Value);

            // AsEnumerable keeps the query lazy; the Stack constructor runs it and pushes in
            // enumeration order, so the last root is examined first.
            var root = Context.ProposalBreakdownStructureSet
                .Where(p => ids.Any(id => id == p.Id))
                .AsEnumerable();
            var pbsList = new List<ProposalBreakdownStructureData>();
            var pbsListToCheck = new Stack<ProposalBreakdownStructureData>(root);
            var pbsListChecked = new Stack<ProposalBreakdownStructureData>();

            while (pbsListToCheck.Any())
            {
                var item = pbsListToCheck.Peek();

                var children = item.Children;

                // Unloaded children are fetched with Single, which throws if the structure is no
                // longer found.
                children = children ?? Context.ProposalBreakdownStructureSet.Include(p => p.Children)
                    .Single(p => p.Id == item.Id)
                    .Children;

                if (children.Any())
                {
                    if (StackHelper.PeekOrDefault(pbsListChecked) != item)
                    {
                        pbsListChecked.Push(item);

                        StackHelper.PushReverse(
                            pbsListToCheck,
                            children.ToList());

                        continue;
                    }
                    else
                    {
                        pbsListChecked.Pop();
                    }
                }

                // Each structure is added after all its descendants; a structure reached from two
                // given roots is added once per root.
                pbsList.Add(item);
                pbsListToCheck.Pop();
            }

            DeleteNotificationsCore(pbsList);
        }

        private void DeleteNotificationsCore(IEnumerable<ProposalBreakdownStructureData> pbsList)
        {
            var ids = pbsList.Select(p => p.Id);

            // Task notifications are found by chaining the listed structures to their tasks, then
            // to those tasks' activity rows, then to notifications pointing at those rows. The
            // ActivityType filter keeps a PBS notification whose ActivityFeedId equals a task
            // activity id from matching.
            var commentACtivities = Context.TaskSet
                .Join(Context.ProposalBreakdownStructureSet, t => t.ProposalBreakdownStructureId, p => p.Id, (t, p) => new { Task = t, PBS = p })
                .Where(p => ids.Any(id => id == p.PBS.Id))
                .Join(Context.TaskActivitySet, t => t.Task.Id, a => a.TaskId, (p, a) => a)
                .Join(Context.NotificationSet, a => a.Id, n => n.ActivityFeedId, (t, n) => n)
                .Where(n => n.ActivityType == ActivityType.Task);

            // RemoveRange marks the matching notifications as deleted, running the query as it
            // enumerates them.
            Context.NotificationSet.RemoveRange(commentACtivities);

            // Does the same for notifications on the structures' own PBS activity feeds, limited
            // to ActivityType.PBS.
            var eventAcivities = Context.PBSActivitySet
                .Where(a => ids.Any(id => id == a.PBSId))
                .Join(Context.NotificationSet, a => a.Id, n => n.ActivityFeedId, (t, n) => n)
                .Where(n => n.ActivityType == ActivityType.PBS);

            Context.NotificationSet.RemoveRange(eventAcivities);
        }

        protected DataModel.ProposalBreakdownStructureActivityFeedData Find(EntityId id)
        {
            // DbSet.Find returns a tracked entity first and queries only if none is tracked; a row
            // found without Followers or PBS loaded is re-read with both included.
            var entry = Context.PBSActivitySet
                .Find(id.Value);

            if (entry.Followers == null || entry.PBS == null)
            {
                entry = Context.PBSActivitySet
                    .Include(a => a.Followers)
                    .Include(a => a.PBS)
                    .Where(a => a.Id == id.Value)
                    .Single();
            }

            return entry;
        }

        protected async Task<DataModel.ProposalBreakdownStructureActivityFeedData> FindAsync(EntityId id)
        {
            // Returns null when no row has this id; the re-read uses SingleOrDefaultAsync, so a
            // row gone in between also yields null.
            var entry = await Context.PBSActivitySet
                .FindAsync(id.Value);

            if (entry != null && (entry.Followers == null || entry.PBS == null))
            {
                entry = await Context.PBSActivitySet
                    .Include(a => a.Followers)
                    .Include(a => a.PBS)
                    .Where(a => a.Id == id.Value)
                    .SingleOrDefaultAsync();
            }

            return entry;
        }

        protected async Task<DataModel.ProposalBreakdownStructureActivityFeedData> FindByPBSAsync(EntityId id)
        {
            // Looks in the change tracker first, so a feed added with Create but not yet saved is
            // found by its structure id; SingleOrDefault throws if two tracked feeds share a
            // PBSId.
            var entry = Context.ChangeTracker
                .Entries<DataModel.ProposalBreakdownStructureActivityFeedData>()
                .SingleOrDefault(e => e.Entity.PBSId == id.Value);

            if (entry != null)
            {
                return await FindAsync(entry.Entity.Id);
            }

            // With nothing tracked, the database is queried with Followers and PBS included;
            // SingleOrDefaultAsync returns null if no row matches and throws if several share the
            // PBSId.
            return await Context.PBSActivitySet
                .Include(a => a.Followers)
                .Include(a => a.PBS)
                .Where(a => a.PBSId == id.Value)
                .SingleOrDefaultAsync();
        }

        Task<ProposalBreakdownStructureActivityFeed> IActivityFeedRepository<ProposalBreakdownStructureActivityFeed, ProposalBreakdownStructureActivitySnapshot>.FindByAsync(EntityId id, IActivityFeedCache cache, IUserCache userCache)
        {
            // The general cache is cast to the PBS feed cache, which throws InvalidCastException
            // for any other cache type; null passes through and a new cache is made.
            return FindByAsync(id, (IProposalBreakdownStructureActivityFeedCache)cache, userCache);
        }

        Task<ProposalBreakdownStructureActivityFeed> IActivityFeedRepository<ProposalBreakdownStructureActivityFeed, ProposalBreakdownStructureActivitySnapshot>.FindBySourceAsync(EntityId source, IActivityFeedCache cache, IUserCache userCache)
        {
            // The same cast rule applies to the lookup by source.
            return FindBySourceAsync(source, (IProposalBreakdownStructureActivityFeedCache)cache, userCache);
        }
    }
}
