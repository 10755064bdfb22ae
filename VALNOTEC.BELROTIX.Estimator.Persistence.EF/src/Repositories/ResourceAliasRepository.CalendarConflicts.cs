/*
 * Works out which of a set of calendar ids no resource alias of a proposal refers to, and maps
 * alias data rows to domain objects. Calendar ids from aliases tracked in the current EF Core
 * context are merged with those stored in the database, so unsaved changes count alongside saved
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public partial class ResourceAliasRepository : BaseContextProvider,IResourceAliasRepository
    {

        /// <summary>
        /// Returns a new list holding the entries of conflictedIds that match no referenced
        /// calendar; for example, conflicted A and B, with an alias using B, yields A.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetIdsWithLocalConflicts(EntityId proposal, EntityId sourceId, IEnumerable<EntityId> conflictedIds)
        {
            if (proposal == null) throw new ArgumentNullException(nameof(proposal));

            if (conflictedIds == null) throw new ArgumentNullException(nameof(conflictedIds));

            // Reads calendar ids from every alias the context tracks, whatever its state, so edits
            // not yet saved are counted.
            List<Guid> localIds = Context.ChangeTracker.Entries<ResourceAliasData>()
                                              .Where(e => e.Entity.AccountingCalendarId != null)
                                              .Select(e => e.Entity.AccountingCalendarId.Value)
                                              .Distinct()
                                              .ToList();

            // AsNoTracking keeps these rows out of the change tracker, and only aliases whose
            // breakdown structure belongs to the proposal are fetched.
            var matchingIds = await Context.ResourceAliasSet.AsNoTracking()
                                                             .Include(e => e.ProposalBreakdownStructure)
                                                             .Where(e => e.ProposalBreakdownStructure.ProposalDataId == proposal.Value)
                                                                  .Select(e => new { Id = e.Id, AccountingCalendarId = e.AccountingCalendarId })
                                                                  .ToArrayAsync();

            // Tracked ids may repeat ones from the database; repeats do not change which ids are
            // removed.
            var calendarsContainedIntoOperations = matchingIds.Where(e => e.AccountingCalendarId.HasValue)
                                                              .Distinct()
                                                              .Select(e => e.AccountingCalendarId.Value)
                                                              .Concat(localIds);

            var result = conflictedIds.ToList();

            // With no referenced calendars, every id survives and the full copy is returned.
            if (calendarsContainedIntoOperations.Count() == 0)
            {
                return result;
            }

            // Enumerates the original sequence while removing from the copy, so the list being
            // changed is never the one being iterated.
            foreach (var calendar in conflictedIds)
            {
                if (calendarsContainedIntoOperations.Any(id => id == calendar))
                {
                    result.Remove(calendar);
                }
            }

            return result;
        }

        /// <summary>
        /// Deferred: each data row becomes a domain alias through its snapshot only when the caller
        /// enumerates, one output per input.
        /// </summary>
        private static IEnumerable<ResourceAlias> ToDomain(IEnumerable<ResourceAliasData> dtoSet)
        {
            foreach (var d in dtoSet)
            {
                yield return ResourceAlias.Factory.CreateFrom(d.GetSnapshot());
            }
        }
    }
}
