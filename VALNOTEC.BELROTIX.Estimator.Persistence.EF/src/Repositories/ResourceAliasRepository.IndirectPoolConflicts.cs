/*
 * Finds which of the given indirect pool IDs are still referenced within one proposal and returns
 * the rest, in input order. It checks tracked resource alias entries pending deletion, stored
 * resource aliases, travels and travel expenses. Alias rows go through ExtendedFilter; travel rows
 * only need to use one of the given pools.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Licensing.Core;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public partial class ResourceAliasRepository : BaseContextProvider, IResourceAliasRepository
    {

        public async Task<IEnumerable<EntityId>> CheckConflictedAssigneeAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (conflictedIds == null)
            {
                throw new ArgumentNullException(nameof(conflictedIds));
            }

            var conflictedIdList = conflictedIds.Select(id => id.Value);

            // Rows read AsNoTracking come from the database and miss unsaved changes, so pending
            // alias deletions for this proposal come from the change tracker instead. The result
            // is then handed to the filter below.
            List<Guid> localIds = Context.ChangeTracker.Entries<ResourceAliasData>().Where(e => e.State == Microsoft.EntityFrameworkCore.EntityState.Deleted && e.Entity.ProposalBreakdownStructure.ProposalDataId == proposal.Value
                     && ExtendedFilter(e.Entity.Id, e.Entity.IndirectPoolId, conflictedIds, null, sourceId))
                .Select(e => e.Entity.IndirectPoolId.Value).Distinct().ToList();

            // Only the alias Id and pool ID are loaded. The filter then runs in memory over the
            // whole array.
            var aliasPools = await Context.ResourceAliasSet.AsNoTracking().Include(e => e.ProposalBreakdownStructure).Where(e => e.ProposalBreakdownStructure.ProposalDataId == proposal.Value).Select(e => new { e.Id, e.IndirectPoolId }).ToArrayAsync();

            var selectIds = aliasPools.Where(e => ExtendedFilter(e.Id, e.IndirectPoolId, conflictedIds, localIds, sourceId)).Distinct();

            var poolIds = selectIds.Select(e => e.IndirectPoolId.Value);

            // Any over the in-memory ID sequence limits this query to the given pools.
            var travels = await Context.TravelSet.AsNoTracking().Include(e => e.ProposalBreakdownStructure).Where(e => e.ProposalBreakdownStructure.ProposalDataId == proposal.Value
                && conflictedIdList.Any(id => id == e.IndirectPoolId.Value)).Select(e => e.IndirectPoolId).Distinct().ToListAsync();

            var travelExpenses = await Context.TravelExpenseSet.AsNoTracking().Include(e => e.Travel).ThenInclude(t => t.ProposalBreakdownStructure).Where(e => e.Travel.ProposalBreakdownStructure.ProposalDataId == proposal.Value
               && conflictedIdList.Any(id => id == e.IndirectPoolId.Value)).Select(e => e.IndirectPoolId).Distinct().ToListAsync();

            var travelPoolIds = travels.Concat(travelExpenses);

            // Merges alias, pending-deletion and travel pool IDs into one distinct set of IDs in
            // use.
            var ids = poolIds.Concat(localIds).Concat(travelPoolIds.Select(id => id.Value)).Distinct();

            var listIds = conflictedIds.ToList();

            if (ids.Count() != 0)
            {
                // Each occurrence is checked, so duplicate inputs are all dropped. For example,
                // given {A, B} where a travel uses A, only B is returned.
                foreach (var indirectPool in conflictedIds)
                {
                    if (ids.Any(id => id == (Guid)indirectPool))
                    {
                        listIds.Remove(indirectPool);
                    }
                }
            }
            return listIds;
        }

    }
}
