/*
 * Reads and writes proposal general info rows, converting between ProposalGeneralInfoData and
 * ProposalGeneralInfo through DataHelper snapshots. Both find methods take an optional cache keyed
 * by entity id. A caller that passes the same cache across calls reuses objects already built.
 * When no cache is given, a new empty one is made, so nothing is reused beyond that call. Updates
 * look at unsaved Added entries before the database, and no method saves the context.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{

    public class ProposalGeneralInfoRepository : BaseContextProvider, IProposalGeneralInfoRepository
    {
        public ProposalGeneralInfoRepository(EstimatorDatabaseContext context)
            : base(context)
        {

        }

        public virtual async Task<ProposalGeneralInfo> FindByAsync(EntityId proposalId, IProposalGeneralInfoCache cache = null)
        {

            if (proposalId == null)
                throw new ArgumentNullException("proposalId");

            if (cache == null)
            {
                cache = new ProposalGeneralInfoCache();
            }
            // The cache is searched by proposal rather than by id, so an object cached earlier by
            // FindByIdAsync is returned here too.
            var cachedInstance = cache.Find(e => e.Value.Proposal == proposalId);

            if (cachedInstance != null)
            {
                return cachedInstance;
            }


            // Include loads the related accounting calendar data in the same query.
            var dataRead =  
             await Context.ProposalGeneralInfoSet
                        .Include(pg => pg.AccountingCalendarData)
                        .SingleOrDefaultAsync(i => i.ProposalDataId == proposalId.Value);
            
            if (dataRead == null)
            {
                // This is the fallback for a row added to the context but not yet saved, which the
                // database query cannot see.
                dataRead = ExtensionHelpers.GetLocalAddedEntry<ProposalGeneralInfoData>(Context, f => f.ProposalDataId == proposalId.Value)?.Entity;

            }

            if (dataRead == null)
            {
                return null;
            }

            var retScheme = ProposalGeneralInfo.Factory.CreateFrom(DataHelper.GetSnapshot(dataRead));

            // The object is stored under its own id and then read back from the cache, so callers
            // get the cached instance.
            cache.Add(retScheme.Id, retScheme);

            return cache.Find(e => e.Value.Proposal == proposalId);
        }

        public virtual async Task<ProposalGeneralInfo> FindByIdAsync(EntityId id, IProposalGeneralInfoCache cache = null)
        {

            if (id == null)
                throw new ArgumentNullException("id");

            if (cache == null)
            {
                cache = new ProposalGeneralInfoCache();
            }
            // Unlike FindByAsync, a miss here only queries the database. Rows added but not saved
            // are not found and give null.
            if (cache.Exists(id))
            {
                return cache[id];
            }

            var data = await Context.ProposalGeneralInfoSet
                .Include(pg => pg.AccountingCalendarData)
                .SingleOrDefaultAsync(i => i.Id == id.Value);

            if (data == null)
            {
                return null;
            }

            var pgi = ProposalGeneralInfo.Factory.CreateFrom(DataHelper.GetSnapshot(data));

            cache.Add(id, pgi);

            return cache[id];

        }

        public virtual void Create(ProposalGeneralInfo generalInfo)
        {

            if (generalInfo == null)
                throw new ArgumentNullException("generalInfo");

            Context.ProposalGeneralInfoSet.Add(DataHelper.GetData(generalInfo.GetSnapshot()));

        }

        public virtual void Update(ProposalGeneralInfo generalInfo)
        {

            if (generalInfo == null)
                throw new ArgumentNullException("generalInfo");
             
            // An Added entry is mapped in place and the method returns at once, because Single
            // below queries the database and would throw for a row not yet saved.
            var localEntry = ExtensionHelpers.GetLocalAddedEntry<ProposalGeneralInfoData>(Context, f => f.Id == generalInfo.Id.Value);
            if (localEntry != null)
            {
                DataHelper.Map(localEntry.Entity, generalInfo.GetSnapshot());
                return;
            }

            var data = Context.ProposalGeneralInfoSet.Single(i => i.Id == generalInfo.Id.Value);

            DataHelper.Map(data, generalInfo.GetSnapshot());
        }

        public virtual void Delete(ProposalGeneralInfo generalInfo)
        {

            if (generalInfo == null)
                throw new ArgumentNullException("generalInfo");

            var data = Context.ProposalGeneralInfoSet.Single(i => i.Id == generalInfo.Id.Value);

            Context.ProposalGeneralInfoSet.Remove(data);
        }

        public async Task<IEnumerable<EntityId>> GetUnusedAccountingCalendarIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds)
        {
            // The filter is deferred: nothing runs until the result is enumerated, and then each
            // conflicted id triggers its own database query for the proposal's general info. An id
            // is dropped only when it equals that row's AccountingCalendarId; with no row, the
            // comparison is against Guid.Empty. Example: ids {A, B} with the proposal using
            // calendar A gives {B}.
            var remainingConflictedIds = conflictedIds.Where(id =>
            {

                return id.Value != (Context.ProposalGeneralInfoSet
                .SingleOrDefault(f => f.ProposalDataId == proposal.Value)?.AccountingCalendarId ??  System.Guid.Empty);

            });


            return remainingConflictedIds;
        }
    }
}
