/*
 * Reads and writes SystemComment domain objects through the SystemCommentSet of the shared
 * Context. Reads load the comment row with its Replies, turn it into a snapshot with DataHelper
 * and build the domain object from that snapshot; writes go the other way, converting a domain
 * snapshot into data. Create, Delete and Update only change what the context tracks, so their
 * effects reach the database when the context is saved.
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
    /// Class SystemCommentRepository.
    /// </summary>
    /// <seealso cref="VALNOTEC.PROPRICER.Estimator.Persistence.EF.BaseContextProvider" />
    /// <seealso cref="VALNOTEC.PROPRICER.Estimator.Domain.Collaboration.Model.ISystemCommentRepository" />
    public class SystemCommentRepository : BaseContextProvider, ISystemCommentRepository
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemCommentRepository" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public SystemCommentRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Finds the by asynchronous.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>Task&lt;SystemComment&gt;.</returns>
        public virtual async Task<SystemComment> FindByAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            // SingleOrDefaultAsync gives null for an unknown id, and the method passes that null
            // on to the caller; two rows with one id would throw.
            var commentData = await Context.SystemCommentSet.Include(c => c.Replies).SingleOrDefaultAsync(c => c.Id == id.Value);
            if (commentData == null)
            {
                return null;
            }
            return SystemComment.Factory.CreateFrom(DataHelper.GetSnapshot(commentData));
        }

        /// <summary>
        /// Finds the by activity.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <returns>Task&lt;IEnumerable&lt;SystemComment&gt;&gt;.</returns>
        public virtual async Task<IEnumerable<SystemComment>> FindByActivityAsync(EntityId activity)
        {
            if (activity == null)
            {
                throw new ArgumentNullException(nameof(activity));
            }
            // Each comment attached to the activity becomes a domain object; an activity with no
            // comments gives an empty list, not null.
            return await Context.SystemCommentSet.Include(c => c.Replies)
                .Where(c => c.SystemActivityId == activity.Value)
                .Select(c => SystemComment.Factory.CreateFrom(DataHelper.GetSnapshot(c)))
                .ToListAsync();
        }

        /// <summary>
        /// Creates the specified comment.
        /// </summary>
        /// <param name="comment">The comment.</param>
        public virtual void Create(SystemComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }
            // The comment is only queued for insert, as a new data row built from its snapshot.
            Context.SystemCommentSet.Add(DataHelper.GetSystemCommentData(comment.GetSnapshot()));
        }

        /// <summary>
        /// Deletes the specified comment.
        /// </summary>
        /// <param name="comment">The comment.</param>
        public virtual void Delete(SystemComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            // Single queries the database, so a comment that was added but not yet saved is not
            // found and the call throws, as it does for an id that no row has.
            var commentData = Context.SystemCommentSet.Single(c => c.Id == comment.Id.Value);
            Context.SystemCommentSet.Remove(commentData);
        }

        /// <summary>
        /// Updates the specified comment.
        /// </summary>
        /// <param name="comment">The comment.</param>
        public virtual void Update(SystemComment comment)
        {
            if (comment == null)
            {
                throw new ArgumentNullException(nameof(comment));
            }

            // Replies are loaded along with the row so Map has them in hand when it copies the
            // snapshot onto the tracked entity.
            DataHelper.Map(Context.SystemCommentSet.Include(c => c.Replies).Single(c => c.Id == comment.Id.Value), comment.GetSnapshot());
        }
        #endregion Public Methods
    }
}
