/*
 * Maps the one system activity feed between its EF data row and the domain SystemActivityFeed,
 * always through the fixed FeedId. Both private lookups first try the context's Find, which can
 * hand back an already tracked entity, and reload with Followers included when that collection was
 * not loaded. Reads turn the row into a snapshot and then a domain object. Update copies a domain
 * snapshot back onto the tracked row and leaves saving to whoever saves the shared Context.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Class SystemActivityRepository.
    /// </summary>
    /// <seealso cref="VALNOTEC.PROPRICER.Estimator.Persistence.EF.BaseContextProvider" />
    /// <seealso cref="VALNOTEC.PROPRICER.Estimator.Domain.Collaboration.Model.ISystemActivityRepository" />
    public class SystemActivityRepository : BaseContextProvider, ISystemActivityRepository
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemActivityRepository" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public SystemActivityRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Loads the feed row with its followers, then builds the domain feed from a snapshot;
        /// follower names are resolved one user at a time through getNameById.
        /// </summary>
        public virtual async Task<SystemActivityFeed> GetSystemFeedAsync()
        {
            var feedData = await FindAsync(FeedId);
            // Looks up one user's name by id; SingleAsync throws when no user, or more than one,
            // has that id.
            Func<EntityId, Task<StandardName>> getNameById = async (id) => (StandardName)await Context.UserSet.Where(u => u.Id == id.Value).Select(u => u.Name).SingleAsync();
            return SystemActivityFeed.Factory.CreateFrom(await DataHelper.GetSnapshotAsync(feedData, getNameById));
        }

        /// <summary>
        /// Gets the system feed identifier.
        /// </summary>
        /// <returns>Task&lt;EntityId&gt;.</returns>
        public virtual Task<EntityId> GetSystemFeedIdAsync()
        {
            // Returns the static constant as a completed task, with no database access.
            return Task.FromResult(FeedId);
        }

        /// <summary>
        /// Gets the system feed followers asynchronous.
        /// </summary>
        /// <returns>Task&lt;IEnumerable&lt;Follower&gt;&gt;.</returns>
        public virtual async Task<IEnumerable<Follower>> GetSystemFeedFollowersAsync(SystemActivityFeed feed)
        {
            // Every user is read into memory first, so the IsExcluded check runs as plain C#
            // rather than SQL; Where is lazy, so that check runs only when the caller enumerates
            // the result.
            return (await Context.UserSet.Select(u => new Follower(new EntityId(u.Id), new StandardName(u.Name))).ToListAsync()).Where(u => !feed.IsExcluded(u.User));
        }

        /// <summary>
        /// Updates the specified system activity feed.
        /// </summary>
        /// <param name="feed">The system activity feed.</param>
        public virtual void Update(SystemActivityFeed feed)
        {
            if (feed == null)
            {
                throw new ArgumentNullException(nameof(feed));
            }

            // Nothing is written here: the tracked row is changed in place and reaches the
            // database when the context is saved.
            DataHelper.Map(Find((EntityId)feed.Id.Value), feed.GetSnapshot());
        }
        #endregion Public Methods

        #region Private Methods

        private SystemActivityFeedData Find(EntityId id)
        {
            var feedData = Context.SystemActivitySet.Find(id.Value);
            // Find may return a tracked entity whose Followers were never loaded, in which case
            // the row is queried again with Include; the row must exist, since Find returns null
            // for an unknown id.
            if (feedData.Followers == null)
            {
                feedData = Context.SystemActivitySet.Include(a => a.Followers).Single(a => a.Id == id.Value);
            }
            return feedData;
        }

        private async Task<SystemActivityFeedData> FindAsync(EntityId id)
        {
            var feedData = await Context.SystemActivitySet.FindAsync(id.Value);
            if (feedData.Followers == null)
            {
                feedData = await Context.SystemActivitySet.Include(a => a.Followers).SingleAsync(a => a.Id == id.Value);
            }
            return feedData;
        }


        #endregion Private Methods

        #region Fields
        /// <summary>
        /// The system feed identifier
        /// </summary>
        public static readonly EntityId FeedId = new EntityId(new Guid("05a73127-b689-4022-9d14-01f5eee3ff13"));

        #endregion Fields

    }
}
