/*
 * Works out which of a set of conflicting resource field value ids are referenced nowhere in a
 * proposal. Referencing ids come from three places: unsaved alias field infos in the change
 * tracker, stored alias field infos of the proposal that pass ExtendedFilter, and stored travel
 * and travel expense field infos of the proposal. Each input id found among them is dropped from a
 * copy of the input, and the copy is returned.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public partial class ResourceAliasRepository : BaseContextProvider, IResourceAliasRepository
    {
        /// <summary>
        /// Example: for inputs A, B and C, where B is on an unsaved alias field info and C is on a
        /// stored travel field info, the result is A.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetConflictedAliasIdsAsync(
            EntityId proposal,
            IEnumerable<EntityId> conflictedIds,
            EntityId sourceId)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }
            if (conflictedIds is null)
            {
                throw new ArgumentNullException(nameof(conflictedIds));
            }

            var conflictedIdList = conflictedIds.Select(id => id.Value);

            // Pending inserts count as references before they are saved, and they are not narrowed
            // to the proposal.
            var localIds = Context.ChangeTracker.Entries<AliasResourceFieldInfoData>().Where(e =>
                e.State == EntityState.Added)
                .Select(i => i.Entity.ResourceFieldValueId)
                .Distinct()
                .ToList();

            // ExtendedFilter is applied in memory to this fetched array, not in the database
            // query.
            var storedChanges = await Context.AliasResourceFieldInfoSet.AsNoTracking()
                .Include(i => i.ResourceAlias)
                .ThenInclude(a => a.ProposalBreakdownStructure)
                .Where(i => i.ResourceAlias.ProposalBreakdownStructure.ProposalDataId == proposal.Value)
                .Select(i => new { i.ResourceAliasId, i.ResourceFieldValueId })
                .ToArrayAsync();

            // ExtendedFilter decides for each row, given the conflicting ids, the local ids and
            // sourceId, which stored alias references count.
            var storedAliasResourceValueIds = storedChanges
                .Where(e => ExtendedFilter(e.ResourceAliasId, e.ResourceFieldValueId, conflictedIds, localIds, sourceId))
                .Distinct()
                .Select(e => e.ResourceFieldValueId);

            var storedTravelResourceFieldValueIds = await Context.TravelResourceFieldInfoSet.AsNoTracking()
                .Include(e => e.Travel)
                .ThenInclude(t => t.ProposalBreakdownStructure)
                .Where(e => e.Travel.ProposalBreakdownStructure.ProposalDataId == proposal.Value &&
                    conflictedIdList.Any(id => id == e.ResourceFieldValueId))
                .Select(e => e.ResourceFieldValueId)
                .Distinct()
                .ToListAsync();

            var storedTravelExpenseResourceFieldValueIds = await Context.TravelExpenseResourceFieldInfoSet.AsNoTracking()
                .Include(e => e.Travel)
                .ThenInclude(t => t.ProposalBreakdownStructure)
                .Where(e => e.Travel.ProposalBreakdownStructure.ProposalDataId == proposal.Value &&
                    conflictedIdList.Any(id => id == e.ResourceFieldValueId))
                .Select(e => e.ResourceFieldValueId)
                .Distinct()
                .ToListAsync();

            var storedTravelValueIds = storedTravelResourceFieldValueIds
                .Concat(storedTravelExpenseResourceFieldValueIds);

            // This union is lazy, so Count and each Any call below enumerate it again.
            var resourceValueIds = storedAliasResourceValueIds.Concat(localIds).Concat(storedTravelValueIds)
                .Distinct();

            var conflictedIdsWithValues = conflictedIds
                .ToList();

            // When there are no references at all, the full copy of the input is returned.
            if (resourceValueIds.Count() == 0) return conflictedIdsWithValues;

            foreach (var value in conflictedIds)
            {
                // EntityId is compared through its explicit Guid conversion, and Remove acts on
                // the copy, so the loop over the original input is undisturbed.
                if (resourceValueIds.Any(id => id == (Guid)value))
                {
                    conflictedIdsWithValues.Remove(value);
                }
            }

            return conflictedIdsWithValues;
        }
    }
}
