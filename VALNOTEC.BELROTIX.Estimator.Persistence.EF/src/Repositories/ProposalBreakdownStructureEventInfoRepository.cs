/*
 * Stores and reads proposal breakdown structure event records, converting between rows in the
 * context's PBSEventInfoSet and domain event objects through snapshots and the domain factory.
 * Lookups are by id, by activity, or by proposal through the activity's breakdown structure.
 * Create and CreateBatch only add rows to the change tracker, and those rows reach the database
 * when the shared context is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class ProposalBreakdownStructureEventInfoRepository : BaseContextProvider, IProposalBreakdownStructureEventInfoRepository
    {
        public ProposalBreakdownStructureEventInfoRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual async Task<ProposalBreakdownStructureEventInfo> FindByAsync(EntityId id)
        {
            if (id == null) throw new ArgumentNullException(nameof(id));
            // No navigations are loaded. A missing id gives null, and more than one match throws.
            var eventInfo = await Context.PBSEventInfoSet.SingleOrDefaultAsync(e => e.Id == id.Value);
            return eventInfo == null ? null : ProposalBreakdownStructureEventInfo.Factory.CreateFrom(eventInfo.GetSnapshot());
        }

        public virtual async Task<IEnumerable<ProposalBreakdownStructureEventInfo>> FindByActivityAsync(EntityId activityFeed)
        {
            if (activityFeed == null) throw new ArgumentNullException(nameof(activityFeed));
            // Returns an empty list, not null, when the activity has no events.
            return await Context.PBSEventInfoSet
                                .Where(e => e.PBSActivityId == activityFeed.Value)
                                .Select(e => ProposalBreakdownStructureEventInfo.Factory.CreateFrom(e.GetSnapshot()))
                                .ToListAsync();
        }

        public virtual void Create(ProposalBreakdownStructureEventInfo eventInfo)
        {
            if (eventInfo == null) throw new ArgumentNullException(nameof(eventInfo));
            Context.PBSEventInfoSet.Add(eventInfo.GetSnapshot().GetPBSEventInfoData());
        }

        public virtual void CreateBatch(IEnumerable<ProposalBreakdownStructureEventInfo> eventInfoList)
        {
            if (eventInfoList == null) throw new ArgumentNullException(nameof(eventInfoList));
            // Every item is converted to a data row before AddRange, so an empty input adds
            // nothing. A null element throws when GetSnapshot is called on it.
            var dataList = new List<ProposalBreakdownStructureEventInfoData>(
                eventInfoList.Select(e => e.GetSnapshot().GetPBSEventInfoData()));
            Context.PBSEventInfoSet.AddRange(dataList);
        }

        public virtual async Task<IEnumerable<ProposalBreakdownStructureEventInfo>> FindByProposalAsync(EntityId proposalId)
        {
            if (proposalId == null) throw new ArgumentNullException(nameof(proposalId));
            // Rows are read untracked. The filter reaches the proposal through the activity's PBS
            // navigation, which EF translates into a join in the query.
            return await Context.PBSEventInfoSet
                                   .AsNoTracking()
                                   .Include(e => e.PBSActivity)
                                   .Where(e => e.PBSActivity.PBS.ProposalDataId == proposalId.Value)
                                   .Select(e => ProposalBreakdownStructureEventInfo.Factory.CreateFrom(e.GetSnapshot())).ToListAsync();
        }
    }
}
