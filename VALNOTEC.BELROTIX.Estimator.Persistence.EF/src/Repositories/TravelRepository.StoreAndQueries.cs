using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// The store of trips (travel items) of the breakdown structure elements.
    /// </summary>
    public partial class TravelRepository : BaseContextProvider, ITravelRepository
    {
        public TravelRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        public virtual async Task CreateAsync(Travel travel)
        {
            if (travel == null)
                throw new ArgumentNullException(nameof(travel));

            await Context.TravelSet.AddAsync(DataHelper.GetData(travel.GetSnapshot()));
        }

        public virtual async Task CreateBatchAsync(IEnumerable<Travel> travels)
        {
            if (travels == null)
                throw new ArgumentNullException(nameof(travels));

            await Context.TravelSet.AddRangeAsync(travels.Select(t => DataHelper.GetData(t.GetSnapshot())).ToList());
        }

        /// <summary>
        /// Throws when no trip has this id. The child rows are loaded so the mapping can merge them.
        /// </summary>
        public virtual async Task UpdateAsync(Travel travel)
        {
            if (travel == null)
                throw new ArgumentNullException(nameof(travel));

            var data = await GetQueryableTravels().SingleAsync(t => t.Id == travel.Id.Value);

            DataHelper.Map(data, travel.GetSnapshot());
        }

        public virtual async Task UpdateBatchAsync(IEnumerable<Travel> travels)
        {
            if (travels == null)
                throw new ArgumentNullException(nameof(travels));

            var snapshots = travels.Select(t => t.GetSnapshot()).ToDictionary(s => s.Id);
            var ids = snapshots.Keys.ToList();

            foreach (var data in await GetQueryableTravels().Where(t => ids.Contains(t.Id)).ToListAsync())
            {
                DataHelper.Map(data, snapshots[data.Id]);
            }
        }

        public virtual async Task DeleteAsync(IEnumerable<Travel> aggregates)
        {
            if (aggregates == null)
                throw new ArgumentNullException(nameof(aggregates));

            var ids = aggregates.Select(t => t.Id.Value).ToList();
            if (ids.Count == 0)
                return;

            Context.TravelSet.RemoveRange(await Context.TravelSet.Where(t => ids.Contains(t.Id)).ToArrayAsync());
        }

        /// <summary>
        /// Names are matched within one breakdown structure element.
        /// </summary>
        public virtual async Task<bool> ExistsAsync(EntityId pbs, StandardName name)
        {
            if (pbs == null)
                throw new ArgumentNullException(nameof(pbs));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            return await Context.TravelSet.AnyAsync(t => t.ProposalBreakdownStructureId == pbs.Value && t.Name == name.Value)
                || Context.ChangeTracker.Entries<TravelData>().Any(e => e.State == EntityState.Added
                    && e.Entity.ProposalBreakdownStructureId == pbs.Value
                    && string.Equals(e.Entity.Name, name.Value, StringComparison.OrdinalIgnoreCase));
        }

        public virtual async Task<Travel> FindByAsync(EntityId id)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            var data = await GetQueryableTravels().SingleOrDefaultAsync(t => t.Id == id.Value);

            return data == null ? null : Travel.Factory.CreateFrom(DataHelper.GetSnapshot(data));
        }

        public virtual async Task<Travel> FindByNameAsync(EntityId pbs, StandardName name)
        {
            if (pbs == null)
                throw new ArgumentNullException(nameof(pbs));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            var data = await GetQueryableTravels().FirstOrDefaultAsync(t => t.ProposalBreakdownStructureId == pbs.Value && t.Name == name.Value);

            return data == null ? null : Travel.Factory.CreateFrom(DataHelper.GetSnapshot(data));
        }

        public virtual async Task<IEnumerable<Travel>> FindByPBSAsync(EntityId pbs)
        {
            if (pbs == null)
                throw new ArgumentNullException(nameof(pbs));

            return await GetTravelsAsync(t => t.ProposalBreakdownStructureId == pbs.Value);
        }

        public virtual async Task<IEnumerable<Travel>> FindAllAsync(EntityId proposal)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            return await GetTravelsAsync(t => t.ProposalBreakdownStructure.ProposalDataId == proposal.Value);
        }

        public virtual async Task<IEnumerable<Travel>> FindAllByTravelsAsync(EntityId proposal, IEnumerable<EntityId> travels)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            if (travels == null)
                throw new ArgumentNullException(nameof(travels));

            var ids = travels.Select(t => t.Value).ToList();

            return await GetTravelsAsync(t => t.ProposalBreakdownStructure.ProposalDataId == proposal.Value && ids.Contains(t.Id));
        }

        public virtual async Task<int> GetTravelCountAsync(EntityId pbs)
        {
            if (pbs == null)
                throw new ArgumentNullException(nameof(pbs));

            return await Context.TravelSet.CountAsync(t => t.ProposalBreakdownStructureId == pbs.Value);
        }

        /// <summary>
        /// The conflicted destinations that no trip of the proposal other than sourceId uses.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetUnusedDestinationIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            var travels = await GetTravelRowsAsync(proposal);

            return GetUnused(conflictedIds, travels.Where(t => sourceId == null || t.Id != sourceId.Value).Select(t => (Guid?)t.DestinationId));
        }

        /// <summary>
        /// The conflicted resources that no trip or trip expense of the proposal (other than those
        /// of sourceId) uses.
        /// </summary>
        public async Task<IEnumerable<EntityId>> GetUnusedResourceIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            var travels = await GetTravelRowsAsync(proposal);
            var used = travels.Where(t => sourceId == null || t.Id != sourceId.Value)
                .SelectMany(t => new[] { (Guid?)t.ResourceId }.Concat(t.Expenses.Select(e => e.ResourceId)));

            return GetUnused(conflictedIds, used);
        }

        public async Task<IEnumerable<EntityId>> GetUnusedIndirectPoolIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            var travels = await GetTravelRowsAsync(proposal);
            var used = travels.Where(t => sourceId == null || t.Id != sourceId.Value)
                .SelectMany(t => new[] { t.IndirectPoolId }.Concat(t.Expenses.Select(e => e.IndirectPoolId)));

            return GetUnused(conflictedIds, used);
        }

        public async Task<IEnumerable<EntityId>> GetUnusedRateBandIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            var travels = await GetTravelRowsAsync(proposal);
            var used = travels.Where(t => sourceId == null || t.Id != sourceId.Value)
                .SelectMany(t => new[] { t.RateBandId }.Concat(t.Expenses.Select(e => e.RateBandId)));

            return GetUnused(conflictedIds, used);
        }

        public async Task<IEnumerable<EntityId>> GetUnusedResourceFieldValueIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            var travels = await GetTravelRowsAsync(proposal);
            var used = travels.Where(t => sourceId == null || t.Id != sourceId.Value)
                .SelectMany(t => t.ResourceFields.Select(f => (Guid?)f.ResourceFieldValueId)
                    .Concat(t.ExpenseResourceFields.Select(f => (Guid?)f.ResourceFieldValueId)));

            return GetUnused(conflictedIds, used);
        }

        /// <summary>
        /// Same rule as the resource alias store: a property id counts when it is conflicted, not
        /// among the local ids, and the row is not the source.
        /// </summary>
        private static bool ExtendedFilter(Guid id, Guid? propertyId, IEnumerable<EntityId> conflictedIds, IEnumerable<Guid> localIds = null, EntityId sourceId = null)
            => ResourceAliasRepository.ExtendedFilter(id, propertyId, conflictedIds, localIds, sourceId);

        private static IEnumerable<EntityId> GetUnused(IEnumerable<EntityId> conflictedIds, IEnumerable<Guid?> used)
        {
            if (conflictedIds == null)
                throw new ArgumentNullException(nameof(conflictedIds));

            var usedIds = new HashSet<Guid>(used.Where(u => u.HasValue).Select(u => u.Value));

            return conflictedIds.Where(c => !usedIds.Contains(c.Value)).ToList();
        }

        /// <summary>
        /// Stored trips of the proposal with their expenses and field values, plus those added in
        /// this context and not yet saved.
        /// </summary>
        private async Task<IEnumerable<TravelData>> GetTravelRowsAsync(EntityId proposal)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            var stored = await Context.TravelSet
                .Include(t => t.Expenses)
                .Include(t => t.ResourceFields)
                .Include(t => t.ExpenseResourceFields)
                .Where(t => t.ProposalBreakdownStructure.ProposalDataId == proposal.Value)
                .ToListAsync();

            var pbsIds = await Context.ProposalBreakdownStructureSet
                .Where(p => p.ProposalDataId == proposal.Value)
                .Select(p => p.Id)
                .ToListAsync();

            var added = Context.ChangeTracker.Entries<TravelData>()
                .Where(e => e.State == EntityState.Added && pbsIds.Contains(e.Entity.ProposalBreakdownStructureId))
                .Select(e => e.Entity);

            return stored.Union(added)
                .Select(t =>
                {
                    t.Expenses ??= new List<TravelExpenseData>();
                    t.ResourceFields ??= new List<TravelResourceFieldInfoData>();
                    t.ExpenseResourceFields ??= new List<TravelExpenseResourceFieldInfoData>();
                    return t;
                })
                .ToList();
        }

        private async Task<IEnumerable<Travel>> GetTravelsAsync(Expression<Func<TravelData, bool>> filter)
        {
            return ConvertToTravels(await GetQueryableTravels().Where(filter).ToListAsync()).ToList();
        }

        /// <summary>
        /// A trip's snapshot reads its element, destination, resource identity, field values and
        /// expenses.
        /// </summary>
        private IQueryable<TravelData> GetQueryableTravels()
        {
            return Context.TravelSet
                .Include(t => t.ProposalBreakdownStructure)
                .Include(t => t.Destination)
                .Include(t => t.Resource)
                .Include(t => t.IndirectPool)
                .Include(t => t.RateBand)
                .Include(t => t.ResourceFields).ThenInclude(f => f.ResourceFieldValue)
                .Include(t => t.LocalResourceCustomFields)
                .Include(t => t.ExpenseResourceFields)
                .Include(t => t.ExpenseLocalResourceCustomFields)
                .Include(t => t.Expenses).ThenInclude(e => e.Resource)
                .Include(t => t.Expenses).ThenInclude(e => e.IndirectPool)
                .Include(t => t.Expenses).ThenInclude(e => e.RateBand)
                .Include(t => t.Expenses).ThenInclude(e => e.ResourceFields).ThenInclude(f => f.ResourceFieldValue)
                .Include(t => t.Expenses).ThenInclude(e => e.LocalResourceCustomFields)
                .AsSplitQuery();
        }
    }
}
