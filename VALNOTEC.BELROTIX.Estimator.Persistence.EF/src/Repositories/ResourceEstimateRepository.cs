using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

using Microsoft.EntityFrameworkCore;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// ResourceEstimateRepository class, implements the <see cref="IResourceEstimateRepository"/> interface.
    /// </summary>
    /// <seealso cref="BaseContextProvider" />
    public class ResourceEstimateRepository : BaseContextProvider, IResourceEstimateRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceEstimateRepository"/> class.
        /// </summary>
        /// <param name="context">The context</param>
        public ResourceEstimateRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        #region IRepository Methods

        /// <summary>
        /// Finds the entity by its ID; null when no estimate has it.
        /// </summary>
        public virtual async Task<ResourceEstimate> FindByAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            ResourceEstimateData dto = await this.GetQueryableEstimates()
                .SingleOrDefaultAsync(e => e.Id == id.Value);

            if (dto == null)
            {
                return null;
            }

            return ResourceEstimate.Factory.CreateFrom(DataHelper.GetSnapshot(dto));
        }

        public virtual async Task<IEnumerable<ResourceEstimate>> FindByTaskAsync(EntityId task)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            return this.ConvertToResourceEstimates(await this.GetEstimatesAsync(e => e.TaskId == task.Value));
        }

        public virtual async Task<IEnumerable<ResourceEstimate>> FindByTasksAsync(IEnumerable<EntityId> tasks)
        {
            if (tasks == null)
            {
                throw new ArgumentNullException(nameof(tasks));
            }

            List<Guid> ids = tasks.Select(id => id.Value).ToList();

            return this.ConvertToResourceEstimates(await this.GetEstimatesAsync(e => ids.Contains(e.TaskId)));
        }

        /// <summary>
        /// Estimates are matched through the breakdown structure of their task.
        /// </summary>
        public virtual async Task<IEnumerable<ResourceEstimate>> FindByPBSAsync(EntityId pbs)
        {
            if (pbs == null)
            {
                throw new ArgumentNullException(nameof(pbs));
            }

            return this.ConvertToResourceEstimates(await this.GetEstimatesAsync(e => e.Task.ProposalBreakdownStructureId == pbs.Value));
        }

        public virtual async Task<IEnumerable<ResourceEstimate>> FindByAliasAsync(EntityId alias)
        {
            if (alias == null)
            {
                throw new ArgumentNullException(nameof(alias));
            }

            return this.ConvertToResourceEstimates(await this.GetEstimatesAsync(e => e.ResourceAliasId == alias.Value));
        }

        public virtual async Task<IEnumerable<ResourceEstimate>> FindAllAsync(EntityId proposal)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            return this.ConvertToResourceEstimates(await this.GetEstimatesAsync(e => e.Task.ProposalBreakdownStructure.ProposalDataId == proposal.Value));
        }

        /// <summary>
        /// The estimates of the proposal whose curve is one of the given curves (by name and type).
        /// </summary>
        public virtual async Task<IEnumerable<ResourceEstimate>> FindAllAsync(EntityId proposal, IEnumerable<CurveKey> curves)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (curves == null)
            {
                throw new ArgumentNullException(nameof(curves));
            }

            IEnumerable<ResourceEstimateData> estimates = await this.GetEstimatesAsync(
                e => e.Task.ProposalBreakdownStructure.ProposalDataId == proposal.Value && e.CurveId != null);

            return this.ConvertToResourceEstimates(estimates
                .Where(e => curves.Any(c => string.Equals(c.Name.Value, e.Curve.Name, StringComparison.OrdinalIgnoreCase) && (byte)c.Type == e.Curve.Type))
                .ToList());
        }

        /// <summary>
        /// Returns the requested curve ids that no resource or travel estimate of the proposal
        /// uses, pending estimates included; the estimate named by sourceId does not block its own
        /// curve.
        /// </summary>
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

            List<Guid> conflictedIdList = conflictedIds.Select(id => id.Value).ToList();

            List<Guid?> localIds = Context.ChangeTracker.Entries<ResourceEstimateData>()
                .Where(e => e.State == EntityState.Added && this.ExtendedFilter(e.Entity, conflictedIds, null, sourceId))
                .Select(e => e.Entity.CurveId)
                .Distinct()
                .ToList();

            ResourceEstimateData[] stored = await Context.ResourceEstimateSet
                .AsNoTracking()
                .Where(e => e.Task.ProposalBreakdownStructure.ProposalDataId == proposal.Value)
                .ToArrayAsync();

            IEnumerable<Guid?> storedIds = stored
                .Where(e => this.ExtendedFilter(e, conflictedIds, localIds, sourceId))
                .Select(e => e.CurveId);

            List<Guid?> travelCurveIds = await Context.TravelEstimateSet
                .AsNoTracking()
                .Where(e => e.Task.ProposalBreakdownStructure.ProposalDataId == proposal.Value
                    && e.CurveId != null && conflictedIdList.Contains(e.CurveId.Value))
                .Select(e => e.CurveId)
                .Distinct()
                .ToListAsync();

            List<Guid?> used = storedIds.Concat(localIds).Concat(travelCurveIds).Distinct().ToList();

            return conflictedIds.Where(c => !used.Any(id => id == c.Value)).ToList();
        }

        public virtual async Task<bool> ExistsAsync(EntityId task, EntityId alias)
        {
            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            if (alias == null)
            {
                throw new ArgumentNullException(nameof(alias));
            }

            return await this.Context.ResourceEstimateSet
                .AsNoTracking()
                .AnyAsync(re => re.TaskId == task.Value && re.ResourceAliasId == alias.Value);
        }

        /// <summary>
        /// An estimate is discrete when it holds discrete (per period) values.
        /// </summary>
        public virtual async Task<bool> HasDiscrete(EntityId proposal)
        {
            return await this.Context.ResourceEstimateSet
                .AsNoTracking()
                .AnyAsync(e => e.Task.ProposalBreakdownStructure.ProposalDataId == proposal.Value && e.DiscreteValues.Any());
        }

        public virtual async Task<IEnumerable<ResourceEstimate>> GetDiscretes(EntityId proposal)
        {
            return this.ConvertToResourceEstimates(await this.GetEstimatesAsync(
                e => e.Task.ProposalBreakdownStructure.ProposalDataId == proposal.Value && e.DiscreteValues.Any()));
        }

        public virtual async Task CreateAsync(ResourceEstimate estimate)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            await this.Context.ResourceEstimateSet.AddAsync(DataHelper.GetData(estimate.GetSnapshot()));
        }

        public virtual async Task CreateBatchAsync(IEnumerable<ResourceEstimate> estimates)
        {
            if (estimates == null)
            {
                throw new ArgumentNullException(nameof(estimates));
            }

            List<ResourceEstimateData> data = estimates
                .Select(e => DataHelper.GetData(e.GetSnapshot()))
                .ToList();

            await Context.ResourceEstimateSet.AddRangeAsync(data);
        }

        /// <summary>
        /// Throws when no estimate has this id. DiscreteValues is loaded so the mapping can update
        /// the child rows.
        /// </summary>
        public virtual async Task UpdateAsync(ResourceEstimate estimate)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            var estimateData = await this.Context.ResourceEstimateSet
                .Include(re => re.DiscreteValues)
                .SingleAsync(e => e.Id == estimate.Id.Value);

            DataHelper.Map(estimateData, estimate.GetSnapshot());
        }

        public virtual async Task UpdateBatchAsync(IEnumerable<ResourceEstimate> estimates)
        {
            if (estimates == null)
            {
                throw new ArgumentNullException(nameof(estimates));
            }

            List<Guid> ids = estimates.Select(t => t.Id.Value).ToList();

            ResourceEstimateData[] dataInContext = await this.Context.ResourceEstimateSet
                .Include(re => re.DiscreteValues)
                .Where(d => ids.Contains(d.Id))
                .ToArrayAsync();

            Dictionary<Guid, ResourceEstimateSnapshot> estimatesDic = estimates
                .Select(t => t.GetSnapshot())
                .ToDictionary(t => t.Id, t => t);

            foreach (ResourceEstimateData data in dataInContext)
            {
                DataHelper.Map(data, estimatesDic[data.Id]);
            }
        }

        public virtual async Task DeleteAsync(ResourceEstimate estimate)
        {
            if (estimate == null)
            {
                throw new ArgumentNullException(nameof(estimate));
            }

            var estimateData = await this.Context.ResourceEstimateSet.SingleAsync(e => e.Id == estimate.Id.Value);

            this.Context.ResourceEstimateSet.Remove(estimateData);
        }

        #endregion

        protected IEnumerable<ResourceEstimate> ConvertToResourceEstimates(IEnumerable<ResourceEstimateData> dtoSet)
        {
            foreach (var dto in dtoSet)
            {
                yield return ResourceEstimate.Factory.CreateFrom(DataHelper.GetSnapshot(dto));
            }
        }

        private async Task<IEnumerable<ResourceEstimateData>> GetEstimatesAsync(Expression<Func<ResourceEstimateData, bool>> filter)
        {
            return await this.GetQueryableEstimates()
                .Where(filter)
                .ToListAsync();
        }

        /// <summary>
        /// Snapshots of an estimate are built from its task, curve and discrete values.
        /// </summary>
        private IQueryable<ResourceEstimateData> GetQueryableEstimates()
        {
            return this.Context.ResourceEstimateSet
                .Include(e => e.Task)
                .Include(e => e.Curve)
                .Include(e => e.DiscreteValues);
        }

        private bool ExtendedFilter(ResourceEstimateData data, IEnumerable<EntityId> conflictedIds, IEnumerable<Guid?> localIds = null, EntityId sourceId = null)
        {
            bool result = conflictedIds.Any(c => c.Value == data.CurveId);

            if (localIds != null)
            {
                result = result && !localIds.Any(id => id == data.CurveId);
            }

            if (sourceId != null)
            {
                result = result && data.Id != sourceId.Value;
            }

            return result;
        }
    }
}
