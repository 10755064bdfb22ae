/*
 * Works out which of the given conflicting resource ids are no longer in use within a proposal, so
 * that only those are returned. Resource ids are gathered from several places: modified alias
 * entries that are tracked but not yet saved, stored aliases, travels and travel expenses. Both
 * filtered alias sources go through ExtendedFilter, and the tracked ids are also handed to it for
 * the stored ones. Any conflicted id found among the gathered ids is dropped from the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
	public partial class ResourceAliasRepository : BaseContextProvider, IResourceAliasRepository
	{
		public async Task<IEnumerable<EntityId>> GetConflictsAliases(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId)
		{
			if (proposal == null)
			{
				throw new ArgumentNullException(nameof(proposal));
			}

			if (conflictedIds == null)
			{
				throw new ArgumentNullException(nameof(conflictedIds));
			}

			// This projection is lazy and is used inside both travel queries to match the raw Guid
			// resource ids.
			var conflictedIdList = conflictedIds.Select(id => id.Value);

			// These are read from the change tracker because a modified alias's new ResourceId is
			// not saved yet, so the no-tracking queries below would not see it.
			List<Guid> localIds = Context.ChangeTracker.Entries<ResourceAliasData>()
				.Where(e => e.State == EntityState.Modified
					&& e.Entity.ProposalBreakdownStructure.ProposalDataId == proposal.Value
					&& ExtendedFilter(e.Entity.Id, e.Entity.ResourceId, conflictedIds, null, sourceId))
				.Select(e => e.Entity.ResourceId)
				.Distinct()
				.ToList();

			// Only Id and ResourceId are loaded. ExtendedFilter is a C# method, so it runs in
			// memory after ToArrayAsync.
			var resourcesAliases = await Context.ResourceAliasSet
				.AsNoTracking()
				.Include(e => e.ProposalBreakdownStructure)
					.Where(e => e.ProposalBreakdownStructure.ProposalDataId == proposal.Value).Select(e => new { e.Id, e.ResourceId }).ToArrayAsync().ConfigureAwait(false);

			var aliases = resourcesAliases.Where(e => ExtendedFilter(e.Id, e.ResourceId, conflictedIds, localIds, sourceId)).Distinct().Select(e => e.ResourceId);

			List<Guid> travelResourcesData = await Context.TravelSet
				.AsNoTracking()
				.Include(e => e.ProposalBreakdownStructure)
				.Where(e => e.ProposalBreakdownStructure.ProposalDataId == proposal.Value && conflictedIdList.Any(id => id == e.ResourceId)).Select(e => e.ResourceId).Distinct()
				.ToListAsync().ConfigureAwait(false);

			// ResourceId is nullable, but the filter keeps only rows whose value equals a
			// conflicted id, and the later Value call relies on that.
			List<Guid?> travelExpensesResource = await Context.TravelExpenseSet
				.AsNoTracking()
				.Include(e => e.Travel)
				.ThenInclude(t => t.ProposalBreakdownStructure)
				.Where(e => e.Travel.ProposalBreakdownStructure.ProposalDataId == proposal.Value && conflictedIdList.Any(id => id == e.ResourceId.Value))
				.Select(
					e => e.ResourceId
				).Distinct().ToListAsync().ConfigureAwait(false);

			IEnumerable<Guid> aliasIds = travelResourcesData.Concat(travelExpensesResource.Select(id => id.Value));

			// This stays lazy, so Count and each Any enumerate it again.
			var uniqueIds = aliases.Concat(localIds).Concat(aliasIds).Distinct();

			List<EntityId> result = conflictedIds.ToList();

			if (uniqueIds.Count() > 0)
			{
				// Example: for conflicted {A, B, C} where a travel uses B, the result is {A, C}.
				// Each duplicate of B is removed on its own pass.
				foreach (EntityId resource in conflictedIds)
				{
					if (uniqueIds.Any(id => id == resource))
					{
						result.Remove(resource);
					}
				}
			}

			return result;
		}
	}
}
