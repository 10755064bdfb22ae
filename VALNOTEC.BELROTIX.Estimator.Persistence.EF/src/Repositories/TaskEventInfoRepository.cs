/*
 * Stores and reads task event records through the EF Core context. Loaded rows become domain
 * TaskEventInfo objects through their snapshots, and new rows are built from domain snapshots
 * through DataHelper. Records can be looked up by id, by activity, or by proposal through the
 * activity's task and breakdown structure. The create methods only stage inserts until the context
 * saves.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using Domain.Collaboration.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
    using Microsoft.EntityFrameworkCore;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class TaskEventInfoRepository : BaseContextProvider, ITaskEventInfoRepository
    {
        public TaskEventInfoRepository(EstimatorDatabaseContext context)
            : base(context)
        {

        }

        public virtual async Task<TaskEventInfo> FindByAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            // SingleOrDefaultAsync returns null when no row matches this id and throws if several
            // rows share it.
            var feed = await Context.TaskEventInfoSet.SingleOrDefaultAsync(e => e.Id == id.Value);
            if (feed == null)
            {
                return null;
            }

            return TaskEventInfo.Factory.CreateFrom(feed.GetSnapshot());
        }
        public virtual async Task<IEnumerable<TaskEventInfo>> FindByActivityAsync(EntityId activityFeed)
        {
            if (activityFeed == null)
            {
                throw new ArgumentNullException(nameof(activityFeed));
            }

            // The query filters on the activity key column, and an activity with no events gives
            // an empty list.
            return await Context.TaskEventInfoSet
                .Where(e => e.TaskActivityId == activityFeed.Value)
                .Select(e => TaskEventInfo.Factory.CreateFrom(e.GetSnapshot())).ToListAsync();
        }

        public virtual void Create(TaskEventInfo eventInfo)
        {
            if (eventInfo == null)
            {
                throw new ArgumentNullException(nameof(eventInfo));
            }

            Context.TaskEventInfoSet.Add(DataHelper.GetTaskEventInfoData(eventInfo.GetSnapshot()));
        }
        public virtual void CreateBatch(IEnumerable<TaskEventInfo> eventInfoList)
        {
            if (eventInfoList == null)
            {
                throw new ArgumentNullException(nameof(eventInfoList));
            }

            // Every item is converted before any row is added, so if one conversion throws,
            // nothing from the batch is staged. An empty input adds nothing.
            var dataList = new List<DataModel.TaskEventInfoData>();

            foreach (var eventInfo in eventInfoList)
            {
                dataList.Add(DataHelper.GetTaskEventInfoData(eventInfo.GetSnapshot()));
            }

            Context.TaskEventInfoSet.AddRange(dataList);
        }

        public virtual async Task<IEnumerable<TaskEventInfo>> FindByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            // Only TaskActivity is included, yet the filter reaches Task and
            // ProposalBreakdownStructure. Navigations used in Where become joins in the generated
            // query, so they need no Include. AsNoTracking keeps these read-only rows out of the
            // change tracker.
            return await Context.TaskEventInfoSet
                .AsNoTracking()
                .Include(e => e.TaskActivity)
                .Where(e => e.TaskActivity.Task.ProposalBreakdownStructure.ProposalDataId == proposalId.Value)
                .Select(e => TaskEventInfo.Factory.CreateFrom(e.GetSnapshot())).ToListAsync();
        }
    }
}
