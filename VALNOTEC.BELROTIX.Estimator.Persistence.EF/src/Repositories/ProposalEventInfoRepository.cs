/*
 * Reads and stages proposal event records through the EF Core context from the base class, mapping
 * between stored rows and domain objects by snapshot. Lookups rebuild each ProposalEventInfo from
 * its row's snapshot with the factory. Create and CreateBatch add rows built from domain
 * snapshots, and these reach the database only when the context's changes are saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;


namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class ProposalEventInfoRepository : BaseContextProvider, IProposalEventInfoRepository
    {
        public ProposalEventInfoRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual async Task<ProposalEventInfo> FindByAsync(EntityId id)
        {

	    if  (id == null)
	    {
	        throw  new  ArgumentNullException(nameof(id));
            }


            // SingleOrDefaultAsync gives null for a missing id, which is passed on as null, and
            // throws if the id matches more than one row.
            var comment = await Context.ProposalEventInfoSet.SingleOrDefaultAsync(e => e.Id == id.Value);

            if (comment == null)
            {
                return null;
            }

            return ProposalEventInfo.Factory.CreateFrom(comment.GetSnapshot());
        }

        public virtual async Task<IEnumerable<ProposalEventInfo>> FindByActivityAsync(EntityId activityFeed)
        {

	    if  (activityFeed == null)
	    {
	        throw  new  ArgumentNullException(nameof(activityFeed));
            }

            // An activity with no events gives an empty list; the rows read here stay tracked by
            // the context.
            return await Context.ProposalEventInfoSet.Where(e => e.ProposalActivityId == activityFeed.Value)
                .Select(e => ProposalEventInfo.Factory.CreateFrom(e.GetSnapshot()))
                .ToListAsync();
        }

        public virtual void Create(ProposalEventInfo eventInfo)
        {
            if (eventInfo == null)
            {
                throw new ArgumentNullException(nameof(eventInfo));
            }

            Context.ProposalEventInfoSet.Add(eventInfo.GetSnapshot().GetProposalEventInfoData());
        }

        public virtual void CreateBatch(IEnumerable<ProposalEventInfo> eventInfoList)
        {
            if (eventInfoList == null)
            {
                throw new ArgumentNullException(nameof(eventInfoList));
            }

            // Every item is converted before AddRange, so a null item or a failing snapshot stops
            // the batch before anything is added.
            List<ProposalEventInfoData> dataToProcess = new List<ProposalEventInfoData>(eventInfoList.Select(e => e.GetSnapshot().GetProposalEventInfoData()));
            Context.ProposalEventInfoSet.AddRange(dataToProcess);
        }

        public virtual async Task<IEnumerable<ProposalEventInfo>> FindByProposalAsync(EntityId proposalId)
        {

	    if  (proposalId == null)
	    {
	        throw  new  ArgumentNullException(nameof(proposalId));
            }

            // Rows are matched by their activity's proposal id and read without tracking, so
            // events from every activity of the proposal come back without the context tracking
            // them.
            IEnumerable<ProposalEventInfo> result = await this.Context.ProposalEventInfoSet
                .AsNoTracking()
                .Include(e => e.ProposalActivity)
                .Where(e => e.ProposalActivity.ProposalId == proposalId.Value)
                .Select(e => ProposalEventInfo.Factory.CreateFrom(e.GetSnapshot()))
                .ToListAsync();
            return result;
        }
    }
}
