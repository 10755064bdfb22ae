using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

using Microsoft.EntityFrameworkCore;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// TravelEstimateRepository class, implements the <see cref="ITravelEstimateRepository"/> interface.
    /// </summary>
    /// <seealso cref="BaseContextProvider" />
    public class TravelEstimateRepository : BaseContextProvider, ITravelEstimateRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TravelEstimateRepository"/> class.
        /// </summary>
        /// <param name="context">The context</param>
        public TravelEstimateRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        #region IRepository Methods

        /// <summary>
        /// Finds the entity by its ID.
        /// </summary>
        /// <param name="id">The identifier</param>
        /// <returns>The entity</returns>
        public virtual async Task<TravelEstimate> FindByAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            // SingleOrDefault returns null when no estimate matches and throws when more than one
            // matches.
            TravelEstimateData dto = await this.GetEstimateAsync(e => e.Id == id.Value);

            if (dto == null)
            {
                return null;
            }

            // The entity is rebuilt from a snapshot of the loaded record.
            return TravelEstimate.Factory.CreateFrom(DataHelper.GetSnapshot(dto));
        }

        /// <summary>
        /// Finds the estimates by task.
        /// </summary>
        /// <param name="task">The task</param>
        /// <returns>The collection of entities</returns>
        public virtual async Task<IEnumerable<TravelEstimate>> FindByTaskAsync(EntityId task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            IEnumerable<TravelEstimateData> travelEstimates = await this.GetEstimatesAsync(e => e.TaskId == task.Value);

            return this.ConvertToTravelEstimates(travelEstimates);
        }

        /// <summary>
        /// Finds by task ids .
        /// </summary>
        /// <param name="tasks">The tasks.</param>
        /// <returns>
        /// The travel estimates.
        /// </returns>
        public virtual async Task<IEnumerable<TravelEstimate>> FindByTasksAsync(IEnumerable<EntityId> tasks)
        {
            if (tasks == null)
            {
                throw new ArgumentNullException(nameof(tasks));
            }

            // This projection is deferred and is translated into an IN filter inside the query. A
            // null element in tasks makes the projection fail.
            IEnumerable<Guid> ids = tasks.Select(id => id.Value);

            IEnumerable<TravelEstimateData> travelEstimates = await this.GetEstimatesAsync(
                e => ids.Any(id => id == e.TaskId));

            return this.ConvertToTravelEstimates(travelEstimates);
        }

        /// <summary>
        /// Finds the estimates by pbs.
        /// </summary>
        /// <param name="pbs">The pbs</param>
        /// <returns>The collection of entities</returns>
        public virtual async Task<IEnumerable<TravelEstimate>> FindByPBSAsync(EntityId pbs)
        {
            if (pbs == null)
            {
                throw new ArgumentNullException(nameof(pbs));
            }

            // Estimates are matched through the breakdown structure of their task.
            IEnumerable<TravelEstimateData> travelEstimates = await this.GetEstimatesAsync(e => e.Task.ProposalBreakdownStructureId == pbs.Value);

            return this.ConvertToTravelEstimates(travelEstimates);
        }

        /// <summary>
        /// Finds all by proposal.
        /// </summary>
        /// <param name="proposal">The proposal</param>
        /// <returns>The collection of entities</returns>
        public virtual async Task<IEnumerable<TravelEstimate>> FindAllAsync(EntityId proposal)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            // Estimates of the proposal are found through task, then breakdown structure, then
            // proposal.
            IEnumerable<TravelEstimateData> travelEstimates = await this.GetEstimatesAsync(e => e.Task.ProposalBreakdownStructure.ProposalDataId == proposal.Value);

            return this.ConvertToTravelEstimates(travelEstimates);
        }

        /// <summary>
        /// Finds the estimates by travel.
        /// </summary>
        /// <param name="travel">The travel</param>
        /// <returns>The collection of entities</returns>
        public async Task<IEnumerable<TravelEstimate>> FindByTravelAsync(EntityId travel)
        {
            if (travel == null)
            {
                throw new ArgumentNullException(nameof(travel));
            }

            IEnumerable<TravelEstimateData> travelEstimates = await this.GetEstimatesAsync(e => e.TravelId == travel.Value);

            return this.ConvertToTravelEstimates(travelEstimates);
        }

        /// <summary>
        /// Gets unused curves ids.
        /// </summary>
        /// <param name="proposal">Proposal id.</param>
        /// <param name="conflictedIds">Curves ids.</param>
        /// <param name="sourceId">Travel estimate id to update curve.</param>
        /// <returns>Selected curves ids.</returns>
        public async Task<IEnumerable<EntityId>> GetUnusedCurveIdsAsync(EntityId proposal, IEnumerable<EntityId> conflictedIds, EntityId sourceId = null)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (conflictedIds == null)
            {
                throw new ArgumentNullException(nameof(conflictedIds));
            }

            List<Guid> conflictedIdList = conflictedIds
                .Select(id => id.Value)
                .ToList();

            // Estimates added in this context but not yet saved are invisible to the database
            // queries below, so they are read from the change tracker. Only curves held by those
            // pending estimates count here, and the estimate named by sourceId is skipped so that
            // it does not block its own curve.
            List<Guid?> localIds =
                Context.ChangeTracker.Entries<TravelEstimateData>()
                    .Where(e => e.State == EntityState.Added
                        && e.Entity.Task.ProposalBreakdownStructure.ProposalDataId == proposal.Value
                        && this.ExtendedFilter(e.Entity, conflictedIds, null, sourceId))
                    .Select(e => e.Entity.CurveId)
                    .Distinct()
                    .ToList();

            // Stored estimates are matched to the proposal through the travel's breakdown
            // structure. Pending estimates above are matched through the task's breakdown
            // structure.
            TravelEstimateData[] travelDataInContext = await Context.TravelEstimateSet
                .AsNoTracking()
                .Include(e => e.Travel)
                    .ThenInclude(t => t.ProposalBreakdownStructure)
                .Where(e => e.Travel.ProposalBreakdownStructure.ProposalDataId == proposal.Value)
                .ToArrayAsync();

            // Stored estimates whose curve is already in localIds are filtered out, because those
            // curves are counted once through the pending list. Distinct runs on whole rows before
            // the projection, so repeated curve ids can remain until the final Distinct.
            IEnumerable<Guid?> storedIdList = travelDataInContext
                .Where(e => this.ExtendedFilter(e, conflictedIds, localIds, sourceId))
                .Distinct()
                .Select(e => e.CurveId);

            // Resource estimates share the same curves, so a curve held by any resource estimate
            // of the proposal also counts as used. CurveId.Value is only read inside the query,
            // where the comparison is translated to SQL.
            List<Guid?> resourceCurveIds = await Context.ResourceEstimateSet
                .AsNoTracking()
                .Include(e => e.ResourceAlias)
                    .ThenInclude(a => a.ProposalBreakdownStructure)
                .Where(e => e.ResourceAlias.ProposalBreakdownStructure.ProposalDataId == proposal.Value
                    && conflictedIdList.Any(id => id == e.CurveId.Value))
                .Select(e => e.CurveId)
                .Distinct()
                .ToListAsync();

            // This is a deferred query that is enumerated again for every Count and Any below. The
            // database results are already materialized in memory, so no further round trips
            // happen.
            IEnumerable<Guid?> conflictedIdInContext = storedIdList
                .Concat(localIds)
                .Concat(resourceCurveIds)
                .Distinct();

            // The result starts as a copy of every requested id, and each curve found in use is
            // removed from it. For example, with requested ids A, B and C and only B in use, the
            // method returns A and C.
            List<EntityId> result = conflictedIds
                .ToList();

            // When nothing is in use, every requested id is returned unchanged.
            if (conflictedIdInContext.Count() == 0)
            {
                return result;
            }

            foreach (EntityId curve in conflictedIds)
            {
                if (conflictedIdInContext.Any(id => id == curve.Value))
                {
                    // Remove depends on EntityId equality. Each requested instance is removed as
                    // it is found, so a duplicate input is removed once per copy.
                    result.Remove(curve);
                }
            }

            return result;
        }

        /// <summary>
        /// Determines whether a related entity exists for the provided identifier.
        /// </summary>
        /// <param name="task">The identity of task</param>
        /// <param name="travel">The identity of travel</param>
        /// <returns>Indicates if related entity exists</returns>
        public virtual async Task<bool> ExistsAsync(EntityId task, EntityId travel)
        {
            // Unlike the other lookups, this method has no null guard, so a null task or travel
            // throws a NullReferenceException while the query is built.
            return await this.Context.TravelEstimateSet
                .AsNoTracking()
                .AnyAsync(re => re.TaskId == task.Value && re.TravelId == travel.Value); // async/await used to avoid earlier context disposal
        }

        /// <summary>
        /// Determines whether an estimate has some discrete curves.
        /// </summary>
        /// <param name="proposal">The identity of the proposal</param>
        /// <returns>Indicates if some discrete curve exists</returns>
        public virtual async Task<bool> HasDiscrete(EntityId proposal)
        {
            // Only estimates that hold discrete (per period) values count here.
            return await this.Context.TravelEstimateSet
                .AsNoTracking()
                .AnyAsync(e => e.Task.ProposalBreakdownStructure.ProposalDataId == proposal.Value && e.DiscreteValues.Any()); // async/await used to avoid earlier context disposal
        }

        /// <summary>
        /// Gets the distinct discrete curves for a given proposal.
        /// </summary>
        /// <param name="proposal">The identity of the proposal</param>
        /// <returns>List of already assigned distinct discrete curves </returns>
        public virtual async Task<IEnumerable<TravelEstimate>> GetDiscretes(EntityId proposal)
        {
            // Unlike HasDiscrete, this query reaches the proposal through the travel rather than
            // the task. Distinct compares whole rows, so the same curve can appear once for each
            // estimate that uses it.
            List<TravelEstimateData> dtoSet = await this.Context.TravelEstimateSet
                .AsNoTracking()
                .Include(e => e.Travel)
                    .ThenInclude(d => d.ProposalBreakdownStructure)
                .Include(e => e.Curve)
                .Where(e => e.Travel.ProposalBreakdownStructure.ProposalDataId == proposal.Value && e.DiscreteValues.Any())
                .Distinct()
                .ToListAsync();

            return this.ConvertToTravelEstimates(dtoSet);
        }

        /// <summary>
        /// Creates the specified entity.
        /// </summary>
        /// <param name="estimate">The entity.</param>
        /// <returns>
        /// The continuation task
        /// </returns>
        public virtual async Task CreateAsync(TravelEstimate estimate)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            // The record is only added to the context and is inserted when the context is saved.
            // GetUnusedCurveIdsAsync sees it through the change tracker until then.
            await this.Context.TravelEstimateSet.AddAsync(DataHelper.GetData(estimate.GetSnapshot()));
        }

        /// <summary>
        /// Creates the batch asynchronous.
        /// </summary>
        /// <param name="estimates">The estimates.</param>
        /// <returns>
        /// The continuation task
        /// </returns>
        public virtual async Task CreateBatchAsync(IEnumerable<TravelEstimate> estimates)
        {
            if (estimates == null)
            {
                throw new ArgumentNullException(nameof(estimates));
            }

            // The list is materialized so that each snapshot is converted once, before all records
            // are added as one range.
            List<TravelEstimateData> data = estimates
                .Select(e => DataHelper.GetData(e.GetSnapshot()))
                .ToList();

            await Context.TravelEstimateSet.AddRangeAsync(data);
        }

        /// <summary>
        /// Updates the specified entity.
        /// </summary>
        /// <param name="estimate">The entity</param>
        /// <returns>
        /// The continuation task
        /// </returns>
        public virtual async Task UpdateAsync(TravelEstimate estimate)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            // SingleAsync throws when no estimate has this id. DiscreteValues is included so that
            // the mapping can update the child rows.
            var estimateData = await this.Context.TravelEstimateSet
                .Include(te => te.DiscreteValues)
                .SingleAsync(e => e.Id == estimate.Id.Value);

            DataHelper.Map(estimateData, estimate.GetSnapshot());
        }

        /// <summary>
        /// Updates the specified entity.
        /// </summary>
        /// <param name="estimates">The entity</param>
        /// <returns>
        /// The continuation task
        /// </returns>
        public virtual async Task UpdateBatchAsync(IEnumerable<TravelEstimate> estimates)
        {
            if (estimates == null)
            {
                throw new ArgumentNullException(nameof(estimates));
            }

            List<Guid> ids = estimates.Select(t => t.Id.Value).ToList();

            // DiscreteValues is loaded with each record so that Map can replace the child
            // collection on the tracked entity.
            TravelEstimateData[] dataInContext = await this.Context.TravelEstimateSet.Include(re => re.DiscreteValues)
                .Where(d => ids.Any(id => id == d.Id))
                .ToArrayAsync();

            // ToDictionary throws when two estimates share an id. Ids with no stored record are
            // skipped, because only the records found in the database are mapped.
            Dictionary<Guid, TravelEstimateSnapshot> estimatesDic = estimates
                .Select(t => t.GetSnapshot())
                .ToDictionary(t => t.Id, t => t);

            foreach (TravelEstimateData data in dataInContext)
            {
                // Mapping changes tracked entities only. Nothing is written until the context is
                // saved elsewhere.
                DataHelper.Map(data, estimatesDic[data.Id]);
            }
        }

        /// <summary>
        /// Deletes the specified entity.
        /// </summary>
        /// <param name="estimate">The entity</param>
        /// <returns>
        /// The continuation task
        /// </returns>
        public virtual async Task DeleteAsync(TravelEstimate estimate)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            // SingleAsync throws when the estimate is not stored. Remove only marks the record for
            // deletion until the context is saved.
            var estimateData = await this.Context.TravelEstimateSet.SingleAsync(e => e.Id == estimate.Id.Value);

            this.Context.TravelEstimateSet.Remove(estimateData);
        }

        #endregion

        /// <summary>
        /// Converts to travel estimates.
        /// </summary>
        /// <param name="dtoSet">The data set</param>
        /// <returns>Collection of Travel Estimates</returns>
        protected IEnumerable<TravelEstimate> ConvertToTravelEstimates(IEnumerable<TravelEstimateData> dtoSet)
        {
            // Conversion is lazy, so estimates are built each time the caller enumerates the
            // sequence.
            foreach (var dto in dtoSet)
            {
                yield return TravelEstimate.Factory.CreateFrom(DataHelper.GetSnapshot(dto));
            }
        }

        /// <summary>
        /// Gets the estimates asynchronous.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>The collection of matched estimates</returns>
        private async Task<IEnumerable<TravelEstimateData>> GetEstimatesAsync(Expression<Func<TravelEstimateData, bool>> filter)
        {
            // The list is materialized before it is returned, so the context is not used after
            // this await.
            return await this.GetQueryableEstimates()
                .Where(filter)
                .ToListAsync();
        }

        /// <summary>
        /// Gets the estimate asynchronous.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns>The matched estimate</returns>
        private async Task<TravelEstimateData> GetEstimateAsync(Expression<Func<TravelEstimateData, bool>> filter)
        {
            return await this.GetQueryableEstimates()
                .SingleOrDefaultAsync(filter);
        }

        /// <summary>
        /// Gets the queryable estimates.
        /// </summary>
        /// <returns>The queryable estimates</returns>
        private IQueryable<TravelEstimateData> GetQueryableEstimates()
        {
            // These related records are loaded for every lookup that goes through this query,
            // because snapshots of an estimate are built from its task, curve, discrete values and
            // expenses.
            return this.Context.TravelEstimateSet
                .Include(e => e.Task)
                .Include(e => e.Task.ProposalBreakdownStructure)
                .Include(e => e.Curve)
                .Include(e => e.DiscreteValues)
                .Include(e => e.Expenses);
        }

        /// <summary>
        /// Extended filter.
        /// </summary>
        /// <param name="data">Travel estimate data.</param>
        /// <param name="conflictedIds">Conflicted curve ids.</param>
        /// <param name="localIds">Local ids.</param>
        /// <param name="sourceId">Source id to update curve.</param>
        /// <returns>Indicates whether the travel estimate data is selected.</returns>
        private bool ExtendedFilter(TravelEstimateData data, IEnumerable<EntityId> conflictedIds, IEnumerable<Guid?> localIds = null, EntityId sourceId = null)
        {
            // A record is selected only when its curve is one of the requested ids. A null CurveId
            // never matches a requested value.
            bool result = conflictedIds.Any(c => c.Value == data.CurveId);

            if (localIds != null)
            {
                // When localIds is given, a curve already found among pending estimates is not
                // selected a second time.
                result = result && !localIds.Any(id => id == data.CurveId);
            }

            if (sourceId != null)
            {
                // The estimate being updated is never counted against its own curve.
                result = result && data.Id != sourceId.Value;
            }

            return result;
        }
    }
}
