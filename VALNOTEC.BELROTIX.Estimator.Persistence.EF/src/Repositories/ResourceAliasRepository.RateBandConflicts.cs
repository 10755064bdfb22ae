/*
 * Narrows a list of candidate rate band ids for a proposal down to those that nothing in that
 * proposal still uses. ValidateCollidingAliasesRateBandsAsync looks at bands on resource aliases,
 * travels and travel expenses. ValidateCollidingAliasFieldRateBandsAsync looks at field values on
 * alias and travel field info rows. Each method merges ids from entries in the EF change tracker
 * with ids read untracked from the database, passes alias rows through ExtendedFilter, and then
 * drops every candidate found in the merged set.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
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
    public partial class ResourceAliasRepository : BaseContextProvider, Domain.ProposalManagement.Model.IResourceAliasRepository, IRepository, IRepository<ResourceAlias>
    {
        /// <summary>
        /// Returns the candidates whose rate band is not in use. For example, with candidates A, B
        /// and C, where A is set on a tracked alias and C on a travel in this proposal, the set is
        /// {A, C} and the result is [B]. sourceId is only handed on to ExtendedFilter.
        /// </summary>
        public async Task<IEnumerable<EntityId>> ValidateCollidingAliasesRateBandsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            if (proposal == null) throw new ArgumentNullException("proposal");
            if (conflictedIds == null) throw new ArgumentNullException("conflictedIds");

            var conflictedIdList =
               conflictedIds.Select(id => id.Value);

            // Reads every tracked alias that has a rate band, whatever its state or proposal, so
            // bands assigned in memory but not yet saved also count as in use.
            var localIds = Context.ChangeTracker.Entries<ResourceAliasData>()
              .Where(e => e.Entity.RateBandId != null)
              .Select(e => e.Entity.RateBandId.Value)
                .Distinct()
                .ToList();

            // The proposal's alias rows are loaded first, so ExtendedFilter runs in memory as
            // ordinary C#. AsNoTracking keeps these reads out of the change tracker that the step
            // above inspects.
            IEnumerable<Guid> resourceAltRateBandIds = (await Context.ResourceAliasSet.AsNoTracking().Include(e => e.ProposalBreakdownStructure)
                .Where(e => e.ProposalBreakdownStructure.ProposalDataId == proposal.Value)
                .Select(e => new
                {
                    e.Id,
                    e.RateBandId
                })
                .ToArrayAsync())
                .Where(e => ExtendedFilter(e.Id, e.RateBandId, conflictedIds, sourceId: sourceId))
                .Distinct()
                .Select(e => e.RateBandId.Value);

            // Only travels whose band equals a candidate value come back, so rows without a band
            // never reach the .Value calls further down.
            List<Guid?> travelRateBandIds = await Context.TravelSet.AsNoTracking().Include(e => e.ProposalBreakdownStructure)
                .Where(e => e.ProposalBreakdownStructure.ProposalDataId == proposal.Value && conflictedIdList.Any(id => id == e.RateBandId.Value))
                .Select(e => e.RateBandId)
                .Distinct()
                .ToListAsync();

            List<Guid?> travelExpenseRateBandIds = await Context.TravelExpenseSet.AsNoTracking()
            .Include(e => e.Travel).ThenInclude(t => t.ProposalBreakdownStructure)
                .Where(e => e.Travel.ProposalBreakdownStructure.ProposalDataId == proposal.Value && conflictedIdList.Any(id => id == e.RateBandId.Value))
                .Select(e => e.RateBandId)
                .Distinct()
                .ToListAsync();

            var fieldRateBandIds = travelRateBandIds.Concat(travelExpenseRateBandIds);

            // This merged set is deferred, so it is evaluated again by Count and by each Any
            // below.
            var rateBandsToRemove = resourceAltRateBandIds.Concat(localIds).Concat(fieldRateBandIds.Select(id => id.Value)).Distinct();

            // A copy is made, so removals leave the caller's sequence untouched.
            var entityIds = conflictedIds.ToList();

            // When nothing is in use, every candidate is returned unchanged.
            if (rateBandsToRemove.Count() == 0)
                return entityIds;

            foreach (var rateBand in conflictedIds)
            {
                // The cast uses EntityId's conversion to Guid so the candidate can be compared
                // with the collected ids.
                if (rateBandsToRemove.Any(id => id == (Guid)rateBand))
                {
                    entityIds.Remove(rateBand);
                }
            }

            return entityIds;
        }

        public async Task<IEnumerable<EntityId>> ValidateCollidingAliasFieldRateBandsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            if (proposal == null) throw new ArgumentNullException("proposal");
            if (conflictedIds == null) throw new ArgumentNullException("conflictedIds");

            var conflictedIdList =
               conflictedIds.Select(id => id.Value);

            // Only field info entries added in this context count here, and only when their alias
            // belongs to this proposal and they pass ExtendedFilter. The value taken is
            // ResourceFieldValueId, which is what the candidates are compared against.
            var localIds = Context.ChangeTracker.Entries<AliasResourceFieldInfoData>()
             .Where(i => i.State == Microsoft.EntityFrameworkCore.EntityState.Added
               && i.Entity.ResourceAlias.ProposalBreakdownStructure.ProposalDataId == proposal.Value
               && ExtendedFilter(i.Entity.ResourceAliasId, i.Entity.ResourceFieldValueId, conflictedIds, sourceId: sourceId))
                .Select(e => e.Entity.ResourceFieldValueId)
                .Distinct()
                .ToList();

            // The queries are limited to this proposal. Further selection is left to ExtendedFilter,
            // which also receives the tracked localIds.
            List<Guid> aliasFieldResourceAltRateBandIds = (await Context.AliasResourceFieldInfoSet.AsNoTracking()
                .Include(e => e.ResourceAlias)
                .ThenInclude(e => e.ProposalBreakdownStructure)
                .Where(e => e.ResourceAlias.ProposalBreakdownStructure.ProposalDataId == proposal.Value)
                .Select(bs => new
                {
                    bs.ResourceAliasId,
                    bs.ResourceFieldValueId,
                })
                .ToArrayAsync())
                .Where(bs => ExtendedFilter(bs.ResourceAliasId, bs.ResourceFieldValueId, conflictedIds, localIds, sourceId: sourceId))
                .Select(bs => bs.ResourceFieldValueId)
                .ToList();

            // Travel field info rows go through the same filter, with TravelId passed where an
            // alias id is expected.
            List<Guid> travelAliasFieldResourceAltRateBandIds = (await Context.TravelResourceFieldInfoSet.AsNoTracking()
                .Include(e => e.Travel)
                .ThenInclude(e => e.ProposalBreakdownStructure)
                .Where(e => e.Travel.ProposalBreakdownStructure.ProposalDataId == proposal.Value)
                .Select(bs => new
                {
                    ResourceAliasId = bs.TravelId,
                    bs.ResourceFieldValueId,
                })
                .ToArrayAsync())
                .Where(bs => ExtendedFilter(bs.ResourceAliasId, bs.ResourceFieldValueId, conflictedIds, localIds, sourceId: sourceId))
                .Select(bs => bs.ResourceFieldValueId)
                .ToList();

            var fieldRateBandIds = aliasFieldResourceAltRateBandIds.Concat(travelAliasFieldResourceAltRateBandIds);

            // The database lists are not deduplicated above, so Distinct here merges repeats
            // across the tracked and stored sources.
            IEnumerable<Guid> rateBandsToRemove = localIds.Concat(fieldRateBandIds.Select(id => id)).Distinct();

            var entityIds = conflictedIds.ToList();

            if (rateBandsToRemove.Count() == 0)
                return entityIds;

            // This is the same removal as in the alias method: a candidate equal to any field
            // value in use is dropped from the copy.
            foreach (var rateBand in conflictedIds)
            {
                if (rateBandsToRemove.Any(id => id == (Guid)rateBand))
                {
                    entityIds.Remove(rateBand);
                }
            }

            return entityIds;
        }
    }
}
