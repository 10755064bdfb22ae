/*
 * Stores and reads SystemEventInfo records for activity feeds through the SystemEventInfoSet of
 * the shared Context. Rows become domain objects by way of a DataHelper snapshot and the
 * SystemEventInfo factory, and domain objects become rows through their own snapshot. Create and
 * CreateBatch only add rows to the context; the rows are inserted when the context is saved.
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
    /// Class SystemEventInfoRepository.
    /// </summary>
    /// <seealso cref="VALNOTEC.PROPRICER.Estimator.Persistence.EF.BaseContextProvider" />
    /// <seealso cref="VALNOTEC.PROPRICER.Estimator.Domain.Collaboration.Model.ISystemEventInfoRepository" />
    public class SystemEventInfoRepository : BaseContextProvider, ISystemEventInfoRepository
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemEventInfoRepository" /> class.
        /// </summary>
        /// <param name="context">The context.</param>
        public SystemEventInfoRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Finds the by asynchronous.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>Task&lt;SystemEventInfo&gt;.</returns>
        public virtual async Task<SystemEventInfo> FindByAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            // No Include is used, so the event row is read on its own; an unknown id yields null,
            // and two matching rows would throw.
            var eventData = await Context.SystemEventInfoSet.SingleOrDefaultAsync(e => e.Id == id.Value);
            if (eventData == null)
            {
                return null;
            }
            return SystemEventInfo.Factory.CreateFrom(DataHelper.GetSnapshot(eventData));
        }

        /// <summary>
        /// Finds the by activity.
        /// </summary>
        /// <param name="activityFeed">The activity feed.</param>
        /// <returns>Task&lt;IEnumerable&lt;SystemEventInfo&gt;&gt;.</returns>
        public virtual async Task<IEnumerable<SystemEventInfo>> FindByActivityAsync(EntityId activityFeed)
        {
            if (activityFeed == null)
            {
                throw new ArgumentNullException(nameof(activityFeed));
            }
            // Filters by the feed's id inside the query and converts each row; a feed with no
            // events gives an empty list.
            return await Context.SystemEventInfoSet.Where(e => e.SystemActivityId == activityFeed.Value).Select(e => SystemEventInfo.Factory.CreateFrom(DataHelper.GetSnapshot(e))).ToListAsync();
        }

        /// <summary>
        /// Creates the specified event information.
        /// </summary>
        /// <param name="eventInfo">The event information.</param>
        public virtual void Create(SystemEventInfo eventInfo)
        {
            if (eventInfo == null)
            {
                throw new ArgumentNullException(nameof(eventInfo));
            }
            // The event is queued for insert only; the database sees it on the next save of the
            // context.
            Context.SystemEventInfoSet.Add(DataHelper.GetSystemEventInfoData(eventInfo.GetSnapshot()));
        }

        /// <summary>
        /// Creates the batch.
        /// </summary>
        /// <param name="eventInfoList">The event information list.</param>
        public virtual void CreateBatch(IEnumerable<SystemEventInfo> eventInfoList)
        {
            if (eventInfoList == null)
            {
                throw new ArgumentNullException(nameof(eventInfoList));
            }
            // The whole sequence is converted up front, so every element must be non-null; an
            // empty sequence adds nothing.
            var recordtList = new List<SystemEventInfoData>(eventInfoList.Select(e => DataHelper.GetSystemEventInfoData(e.GetSnapshot())));
            // AddRange queues all rows in one call, to be inserted by the same save as any other
            // pending change.
            Context.SystemEventInfoSet.AddRange(recordtList);
        }
        #endregion
    }
}
