/*
 * Maps proposal activity feeds between domain aggregates and Entity Framework data rows through a
 * shared database context. Reads check an activity-feed cache first. On a miss they load the data
 * row with its followers, build a snapshot whose user names are resolved through a user cache or a
 * user query, and turn it into a feed with the domain factory. Create, CreateBatch, Update and the
 * notification deletions only stage changes on the context, and this class never saves them.
 * FindHierarchicalActivityFeeds and DeleteNotifications reach from a proposal down to its
 * breakdown-structure and task activity feeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Data.Collaboration;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
	public class ProposalActivityRepository : BaseContextProvider, 
		IProposalActivityRepository
	{
		public ProposalActivityRepository(EstimatorDatabaseContext context)
                        : base(context)
		{
		}

		/// <summary>
		/// Check whether the specified source entity has activity feed
		/// </summary>
		/// <param name="source">Source entity Id</param>
		/// <returns>True if exists, otherwise false</returns>
		public virtual async Task<bool> ExistsAsync(EntityId source)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			// Matches on ProposalId, so the argument is a proposal id, not a feed id.
			return await Context.ProposalActivitySet
				.AnyAsync(p => p.ProposalId == source.Value);
		}

		/// <summary>
		/// Find the activity feed by the unique identification
		/// </summary>
		/// <param name="id">The unique identification of the activity feed</param>
		/// <returns>The activity feed</returns>
		public virtual async Task<ProposalActivityFeed> FindByAsync(EntityId id)
		{
			// With no caches passed, each call builds fresh ones, so nothing is reused between
			// calls.
			return await FindByAsync(id, null);
		}

		/// <summary>
		/// Find the activity feed by the unique identification
		/// </summary>
		/// <param name="id">The unique identification of the activity feed</param>
		/// <param name="cache">Activity feed cache</param>
		/// <returns>The activity feed</returns>
		public virtual async Task<ProposalActivityFeed> FindByAsync(EntityId id, IProposalActivityFeedCache cache = null, IUserCache userCache = null)
		{
			if (id == null)
				throw new ArgumentNullException("id");

			// A cache created here is empty, so the lookup below can only miss, and the result is
			// not visible to the caller's other calls.
			if (cache == null)
				cache = new ProposalActivityFeedCache();

			// A cache hit returns the stored instance without touching the database or the user
			// cache.
			if (cache.Exists(id))
				return cache[id];

			var data = await FindAsync(id);
			if (data == null)
				return null;
			// The lambda captures userCache, so a cache created on the first lookup is reused by
			// later lookups in the same snapshot. SingleAsync throws if a referenced user row is
			// missing.
			Func<EntityId, Task<StandardName>> usernameGetter = async (userId) =>
			{
				if (userCache == null)
					userCache = new UserCache();

				if (userCache.Exists(userId))
					return userCache[userId].Name;

				var user = await Context.UserSet
					.Where(u => u.Id == userId.Value).SingleAsync();
				userCache.Add(userId, User.Factory.CreateFrom(user.GetSnapshot()));

				return userCache[userId].Name;
			};

			var snapshot = await data.GetSnapshotAsync(usernameGetter);
			// The feed is stored under the requested id, and the stored instance is returned from
			// the cache.
			cache.Add(id, ProposalActivityFeed.Factory.CreateFrom(snapshot));
			return cache[id];
		}

		/// <summary>
		/// Find an activity feed by its source unique identification
		/// </summary>
		/// <param name="source">The unique identification of the source entity</param>
		/// <param name="cache">Activity feed cache</param>
		/// <returns>The activity feed</returns>
		public virtual async Task<ProposalActivityFeed> FindBySourceAsync(EntityId source, IProposalActivityFeedCache cache = null, IUserCache userCache = null)
		{
			if (source == null)
				throw new ArgumentNullException("source");

			if (cache == null)
				cache = new ProposalActivityFeedCache();

			// The cache is keyed by feed id, so a lookup by source must search the entries with a
			// predicate.
			var feed = cache.Find(e => (ValueObject<EntityId>)e.Value.Source == (ValueObject<EntityId>)source);
			if (feed != null)
				return feed;

			// This helper checks tracked, unsaved feeds before querying, so a feed created earlier
			// on this context is found.
			var data = await FindByProposalAsync(source);
			if (data == null)
				return null;
			Func<EntityId, Task<StandardName>> usernameGetter = async (userId) =>
			{
				if (userCache == null)
					userCache = new UserCache();

				if (userCache.Exists(userId))
					return userCache[userId].Name;

				var user = await Context.UserSet
					.Where(u => u.Id == userId.Value).SingleAsync();

				userCache.Add(userId, User.Factory.CreateFrom(user.GetSnapshot()));

				return userCache[userId].Name;
			};

			var snapshot = await data.GetSnapshotAsync(usernameGetter);
			// The entry is keyed by the feed id rather than the source, so a later FindByAsync for
			// that id can hit the same cache.
			cache.Add(new EntityId(data.Id), ProposalActivityFeed.Factory.CreateFrom(snapshot));
			return cache.Find(e => (ValueObject<EntityId>)e.Value.Source == (ValueObject<EntityId>)source);
		}

		/// <summary>
		/// Creates a new model in the repository
		/// </summary>
		/// <param name="feed">Instance to create in the repository</param>
		public virtual void Create(ProposalActivityFeed feed)
		{
			if (feed == null)
				throw new ArgumentNullException("feed");

			// Only marks the row as Added; it is written when the context is saved elsewhere.
			Context.ProposalActivitySet
				.Add(feed.GetSnapshot().GetData());
		}

		/// <summary>
		/// Creates new models in the repository
		/// </summary>
		/// <param name="feeds">Instances to create in the repository</param>
		public virtual void CreateBatch(IEnumerable<ProposalActivityFeed> feeds)
		{
			if (feeds == null)
				throw new ArgumentNullException("feeds");

			// ToList converts every snapshot before AddRange, so a conversion failure stops before
			// any row is added.
			Context.ProposalActivitySet
				.AddRange(feeds.Select(f => f.GetSnapshot().GetData()).ToList());
		}

		/// <summary>
		/// Deletes a model from the repository.
		/// </summary>
		/// <param name="feeds">Instance to remove from the repository</param>
		public virtual Task DeleteAsync(IEnumerable<ProposalActivityFeed> feeds)
		{
			if (feeds == null)
				throw new ArgumentNullException("feeds");

			// feeds is enumerated here and again by each deletion query, so it should be a
			// collection that yields the same items every time.
			if (feeds.Count() == 0)
				return Task.CompletedTask;

			// The work is synchronous, so the returned task is already complete.
			DeleteNotifications(feeds);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Updates a model in the repository
		/// </summary>
		/// <param name="feed">Instance to create in the repository</param>
		public virtual void Update(ProposalActivityFeed feed)
		{
			if (feed == null)
				throw new ArgumentNullException("feed");

			// Loads the tracked row, so Map's changes are picked up by change tracking as an
			// update.
			var data = Find(feed.Id);

			data.Map(feed.GetSnapshot());
		}

		/// <summary>
		/// Finds the FindHierarchicalActivityFeeds
		/// </summary>
		/// <param name="feeds">Activity feed collection</param>
		/// <param name="cache">Activity feed cache</param>
		/// <returns>The FindHierarchicalActivityFeeds</returns>
		public virtual IEnumerable<ActivityFeedInfo> FindHierarchicalActivityFeeds(
			IEnumerable<ProposalActivityFeed> feeds, 
			IProposalActivityFeedCache cache)
		{
			// Each feed becomes one entry of type Proposal, keyed by the feed id.
			var withProposalsFeeds = feeds.Select(f => new ActivityFeedInfo(f.Id, ActivityType.Proposal));

            // These are source (proposal) ids, used to select the breakdown structures and tasks
            // of the same proposals.
            var ids = feeds.Select(f => f.Source.Value);
            // PBS activity rows whose breakdown structure belongs to one of the proposals.
            var proposalBreakdownStructureData = (from p in Context.ProposalBreakdownStructureSet.AsNoTracking()
                                                  join a in Context.PBSActivitySet on p.Id equals a.PBSId
                                                  where ids.Any(id => id == p.ProposalDataId)
												  select a);

			// AsEnumerable keeps this lazy, so the query runs each time the returned sequence is
			// enumerated.
			var withProposalBreakdownStructuresFilter = (from a in proposalBreakdownStructureData
			                                             select new ActivityFeedInfo(a.Id, ActivityType.PBS)).AsEnumerable();

			// Tasks are joined to their breakdown structure to reach the proposal id, then to
			// their task activity rows.
			var taskActivityFeedData = (from t in Context.TaskSet.AsNoTracking()
			                            join p in Context.ProposalBreakdownStructureSet on t.ProposalBreakdownStructureId equals p.Id
			                            select new { PBS = p, Task = t } into t
			                            where ids.Any(id => id == t.PBS.ProposalDataId)
			                            join a in Context.TaskActivitySet on t.Task.Id equals a.TaskId
			                            select a);

			var withTaskFilter = (from t in taskActivityFeedData
			                      select new ActivityFeedInfo(t.Id, ActivityType.Task)).AsEnumerable();
			// Results are ordered as proposal feeds, then PBS feeds, then task feeds.
			return withProposalsFeeds.Concat(withProposalBreakdownStructuresFilter).Concat(withTaskFilter);
		}

		/// <summary>
		/// The cache argument is not used. The row is read untracked with its followers, and each
		/// user name is queried directly without a user cache.
		/// </summary>
		async Task<ProposalActivityFeed> IProposalActivityRepository.FindByProposalAsync(EntityId proposalId, IProposalActivityFeedCache cache)
		{
			var activity = await Context.ProposalActivitySet
                .Include(a => a.Followers)
                .AsNoTracking().SingleOrDefaultAsync(a => a.ProposalId == proposalId.Value);
			if (activity == null)
				return null;
			Func<EntityId, Task<StandardName>> usernameGetter = async (userId) =>
			{
				// Returns only the name column. SingleAsync throws if the user row is missing.
				return await Context.UserSet.AsNoTracking()
					.Where(u => u.Id == userId.Value)
					.Select(u => u.Name)
					.SingleAsync();
			};
            var snapshot = await activity.GetSnapshotAsync(usernameGetter);

			return ProposalActivityFeed.Factory.CreateFrom(snapshot);
		}

		async Task<IEnumerable<Tuple<ProposalActivityFeed, Proposal>>> 
            IProposalActivityRepository.FindByProposalsAsync(IEnumerable<Proposal> proposals)
		{
            var result = new List<Tuple<ProposalActivityFeed, Proposal>>();
            // Keyed by proposal id. ToDictionary throws if two proposals share an id.
            var proposalData = proposals.ToDictionary(p => p.Id.Value);

            // Only proposals that have a feed appear in the result. Followers are not included in
            // this query.
            foreach (var a in await Context.ProposalActivitySet.AsNoTracking()
                .Where(a => proposalData.Keys.Any(id => id == a.ProposalId))
                .ToListAsync())
                {
                    var snapshot = await a.GetSnapshotAsync(null);
                    result.Add(new Tuple<ProposalActivityFeed, Proposal>(
                        ProposalActivityFeed.Factory.CreateFrom(snapshot),
                        proposalData[a.ProposalId]));
                }

            return result;
		}

        /// <summary>
        /// Removes notifications for three kinds of activity feed tied to the given feeds: their
        /// proposals' task feeds, their proposals' PBS feeds, and the proposal feeds themselves.
        /// </summary>
        private void DeleteNotifications(IEnumerable<ProposalActivityFeed> feeds)
		{
			var sources = feeds.Select(f => f.Source.Value).Distinct();
			var ids = feeds.Select(f => f.Id.Value).Distinct();

            // Task notifications are matched by activity id and also by ActivityType.Task, so a
            // notification for another feed kind with the same id is not removed.
            var taskNotifications = (from t in Context.TaskSet
                                     join p in Context.ProposalBreakdownStructureSet on t.ProposalBreakdownStructureId equals p.Id
                                     select new { PBS = p, Task = t } into t
                                     where sources.Any(source => source == t.PBS.ProposalDataId)
                                     join a in Context.TaskActivitySet on t.Task.Id equals a.TaskId
                                     join n in Context.NotificationSet on a.Id equals n.ActivityFeedId
                                     where n.ActivityType == ActivityType.Task
                                     select n);
            // RemoveRange runs the query and marks the matched rows Deleted; removal happens when
            // the context is saved.
            Context.NotificationSet.RemoveRange(taskNotifications);

            // Same pattern one level up: PBS activity notifications for the proposals' breakdown
            // structures.
            var pbsNotifications = (from p in Context.ProposalBreakdownStructureSet
                                    where sources.Any(source => source == p.ProposalDataId)
                                    join a in Context.PBSActivitySet on p.Id equals a.PBSId
                                    join n in Context.NotificationSet on a.Id equals n.ActivityFeedId
                                    where n.ActivityType == ActivityType.PBS
                                    select n);

			Context.NotificationSet.RemoveRange(pbsNotifications);

			// Proposal-level notifications are matched by feed id directly, not by source.
			var proposalNotifications =(from n in Context.NotificationSet
			                           where ids.Any(id => id == n.ActivityFeedId) && n.ActivityType == ActivityType.Proposal
			                           select n);
            Context.NotificationSet.RemoveRange(proposalNotifications);
        }

		/// <summary>
		/// DbSet.Find returns a tracked row from memory when present, otherwise it queries.
		/// </summary>
		private ProposalActivityFeedData Find(EntityId id)
		{
			var src = Context.ProposalActivitySet.Find(id.Value);

			// A null Followers collection means it was not loaded. The Include query loads it for
			// the same key, and EF resolves the row to the tracked instance.
			if (src.Followers == null)
			{
				src = Context.ProposalActivitySet
					.Include(a => a.Followers)
					.Single(a => a.Id == id.Value);
			}

			return src;
		}

		/// <summary>
		/// Async counterpart of Find that returns null when no row has the id.
		/// </summary>
		private async Task<ProposalActivityFeedData> FindAsync(EntityId id)
		{
            var src = await Context.ProposalActivitySet.FindAsync(id.Value);

			if (src != null && src.Followers == null)
			{
				src = await Context.ProposalActivitySet
					.Include(a => a.Followers)
					.SingleOrDefaultAsync(a => a.Id == id.Value);
			}

			return src;
		}

		private async Task<ProposalActivityFeedData> FindByProposalAsync(EntityId id)
		{
			// Searches rows tracked by this context, including added ones. SingleOrDefault throws
			// if two tracked feeds share a proposal.
			var invUData = Context.ChangeTracker.Entries<ProposalActivityFeedData>()
				.SingleOrDefault(e => e.Entity.ProposalId == id.Value);

			if (invUData != null)   // not been saved, not in the database
			{
				// FindAsync checks tracked entities first, so it returns the added instance.
				return await FindAsync(invUData.Entity.Id);
			}

			// Otherwise the row is read from the database with its followers, and the query result
			// is tracked.
			return await Context.ProposalActivitySet
				.Include(a => a.Followers)
				.SingleOrDefaultAsync(a => a.ProposalId == id.Value);
		}

		/// <summary>
		/// Casts the general cache to the proposal cache. A cache of another type throws
		/// InvalidCastException, and a null cache passes through and leads to a fresh cache.
		/// </summary>
		Task<ProposalActivityFeed> IActivityFeedRepository<ProposalActivityFeed, ProposalActivitySnapshot>.FindByAsync(EntityId id, IActivityFeedCache cache, IUserCache userCache)
		{
			return FindByAsync(id, (IProposalActivityFeedCache)cache, userCache);
		}

		Task<ProposalActivityFeed> IActivityFeedRepository<ProposalActivityFeed, ProposalActivitySnapshot>.FindBySourceAsync(EntityId source, IActivityFeedCache cache, IUserCache userCache)
		{
			// Same cast as above for lookups by source.
			return FindBySourceAsync(source, (IProposalActivityFeedCache)cache, userCache);
		}
	}
}
