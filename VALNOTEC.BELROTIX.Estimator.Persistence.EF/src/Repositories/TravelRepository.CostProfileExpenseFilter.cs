/*
 * Finds which travel expenses on conflicting travels match the expenses of a source travel, by
 * comparing their logistics estimates. The source travel is loaded first, and its costing supplies
 * the period ids used to narrow the estimates. Resource-value and expense-id pairs from those
 * estimates are then passed through a per-pair predicate, and the surviving ids are checked
 * against the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Costing;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.Core;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Utilities;
using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public partial class TravelRepository : BaseContextProvider, ITravelRepository
    {
        public async Task<IEnumerable<EntityId>> ExtendedFilter(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId)
        {
            // Loads at most one travel with the source id; an unknown id yields an empty array.
            var source = await (from context in GetContextAsync()
                    from travel in context.Travels.Where(x => x.Id == sourceId).Select(x => x).Take(1)
                    select travel
                )
                .ToArrayAsync();

            // Collects the resource, period and curve triples from each capacity, grouped by rate
            // scenario.
            var localLEs = (from c in source.SelectMany(x => x.Costing).ToArray()
                    from pr in c.ProfileResources
                    from capa in pr.Capacities
                    group new { ResourceId = (Guid)pr.ResourceId, PeriodId = (Guid)pr.PeriodId, CurveId = (Guid)capa.CurveId } by c.RateScenarioId
                )
                .ToDictionary(a => a.Key, a => a.Select(x => x).ToList());

            // With no capacities at all, the method returns null rather than an empty sequence, so
            // callers must check for null.
            if (!localLEs.Any())
                return null;

            // Period ids from the costing are compared against each estimate's RateProfileId
            // below; duplicates do not change the result.
            var profileIds = localLEs.SelectMany(a => a.Value.Select(b => b.PeriodId)).ToArray();

            // This query only defines the estimates and is not run here. Both queries below reuse
            // it.
            var targetLEs = from context in GetContextAsync()
                from le in context.LogisticsEstimates
                    .Where(x => conflictedIds.Contains(x.TravelId) && profileIds.Contains(x.RateProfileId))
                select le;

            // Grouping removes duplicate resource-value and expense pairs among field values that
            // reference an expense.
            var ltpfvAmount = await targetLEs
                .SelectMany(x => x.LogisticsResourceFieldValues)
                .Where(x => x.TravelExpenseId != null)
                .GroupBy(x => new { ResourceFieldValueId = (Guid)x.ResourceFieldValueId, TravelExpenseId = (Guid)x.TravelExpenseId })
                .Select(x => new { ResourceFieldValueId = x.Key.ResourceFieldValueId, TravelExpenseId = x.Key.TravelExpenseId })
                .ToArrayAsync();

            var ltpfvUnitAmount = await targetLEs
                .SelectMany(x => x.LogisticsUnitResourceValues)
                .Where(x => x.TravelExpenseId != null)
                .GroupBy(x => new { ResourceFieldValueId = (Guid)x.ResourceFieldValueId, TravelExpenseId = (Guid)x.TravelExpenseId })
                .Select(x => new { ResourceFieldValueId = x.Key.ResourceFieldValueId, TravelExpenseId = x.Key.TravelExpenseId })
                .ToArrayAsync();

            // Pairs can appear in both sets, so repeats may remain after concatenation.
            var matchingAmounts = ltpfvAmount.Concat(ltpfvUnitAmount);

            var expensesFromArrangeTravel = source
                .SelectMany(x => x.TravelExpenses)
                .Select(x => new { ResourceFieldValueId = EntityId.ValueOf(x.ResourceFieldValueId), TravelExpenseId = x.Id })
                .ToArray();

            var localExpenseIds = expensesFromArrangeTravel.Select(a => (Guid)a.TravelExpenseId).ToList();

            // This is lazy, so the ExtendedFilter overload runs only when the database query below
            // reads the ids.
            var matchingIds = matchingAmounts
                .Where(i => ExtendedFilter(i.TravelExpenseId, (Guid)i.ResourceFieldValueId, conflictedIds, localExpenseIds, sourceId))
                .Select(i => (Guid) i.TravelExpenseId);

            // Keeps only expenses of conflicted travels with SolutionVersion 1 whose ids passed
            // the filter, each id once.
            var expenseIds = await (from context in GetContextAsync()
                    from expense in context.TravelExpenses
                    .Where(x => 
                        conflictedIds.Contains(x.TravelId) &&
                        x.SolutionVersion == 1 &&
                        matchingIds.Contains((Guid)x.Id)
                    )
                    .Select(x => (Guid)x.Id)
                    .Distinct()
                    select expense
                )
                .ToListAsync();

            return expenseIds.Select(x => EntityId.ValueOf(x));
        }
    }
}
