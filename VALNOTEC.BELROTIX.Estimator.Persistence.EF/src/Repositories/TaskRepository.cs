using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    /// <summary>
    /// Tasks of the breakdown structure. Reads see tasks added in this context and not yet saved.
    /// </summary>
    public class TaskRepository : BaseContextProvider, ITaskRepository
    {
        public TaskRepository(EstimatorDatabaseContext context) : base(context)
        {
        }

        /// <summary>
        /// Task names are unique within a proposal.
        /// </summary>
        public virtual async Task<bool> ExistsAsync(EntityId proposal, StandardName name)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            return (await FindTasksAsync(t => t.ProposalBreakdownStructure.ProposalDataId == proposal.Value && t.Name == name.Value)).Any();
        }

        public virtual Task<Task> FindByAsync(EntityId id)
        {
            return FindByAsync(id, null);
        }

        public virtual async Task<Task> FindByAsync(EntityId id, ITaskCache cache)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));

            if (cache != null && cache.Exists(id))
                return cache[id];

            var data = (await FindTasksAsync(t => t.Id == id.Value)).SingleOrDefault();

            return data == null ? null : Convert(data, cache);
        }

        public virtual async Task<Task> FindByNameAsync(EntityId proposal, StandardName name, ITaskCache cache = null)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            var data = (await FindTasksAsync(t => t.ProposalBreakdownStructure.ProposalDataId == proposal.Value && t.Name == name.Value)).FirstOrDefault();

            return data == null ? null : Convert(data, cache);
        }

        public virtual async Task<IEnumerable<Task>> FindAllAsync(EntityId proposal)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            return (await FindTasksAsync(t => t.ProposalBreakdownStructure.ProposalDataId == proposal.Value))
                .Select(t => Convert(t, null))
                .ToList();
        }

        public virtual async Task<IEnumerable<Task>> FindAllAsync(IEnumerable<EntityId> tasks)
        {
            if (tasks == null)
                throw new ArgumentNullException(nameof(tasks));

            var ids = tasks.Select(t => t.Value).ToList();

            return (await FindTasksAsync(t => ids.Contains(t.Id)))
                .Select(t => Convert(t, null))
                .ToList();
        }

        public virtual async Task<IEnumerable<Task>> FindAllByPBSAsync(EntityId pbs)
        {
            if (pbs == null)
                throw new ArgumentNullException(nameof(pbs));

            return (await FindTasksAsync(t => t.ProposalBreakdownStructureId == pbs.Value))
                .Select(t => Convert(t, null))
                .ToList();
        }

        public virtual async Task<bool> HasTasksAsync(EntityId proposal)
        {
            if (proposal == null)
                throw new ArgumentNullException(nameof(proposal));

            return (await FindTasksAsync(t => t.ProposalBreakdownStructure.ProposalDataId == proposal.Value)).Any();
        }

        /// <summary>
        /// True when no other task of the proposal already has the name.
        /// </summary>
        public virtual async Task<bool> CanRenameAsync(Task task, StandardName name)
        {
            if (task == null)
                throw new ArgumentNullException(nameof(task));

            if (name == null)
                throw new ArgumentNullException(nameof(name));

            return !(await FindTasksAsync(t => t.ProposalBreakdownStructure.ProposalDataId == task.Proposal.Value
                && t.Name == name.Value && t.Id != task.Id.Value)).Any();
        }

        /// <summary>
        /// Estimate offsets count from the task start. Moving the start by the delta moves them by
        /// minus the delta; every resource and travel estimate must still start at or after the
        /// start and end within the new length.
        /// </summary>
        public virtual async Task<bool> CanChangeDurationAsync(Task task, DurationAdjustment adjustment)
        {
            if (task == null)
                throw new ArgumentNullException(nameof(task));

            if (adjustment == null)
                throw new ArgumentNullException(nameof(adjustment));

            int delta = adjustment.Delta.Value;
            int length = adjustment.Value.Value;

            bool resourceOutside = await Context.ResourceEstimateSet
                .AnyAsync(e => e.TaskId == task.Id.Value
                    && (e.DurationOffset - delta < 0 || e.DurationOffset - delta + e.DurationLength > length));

            if (resourceOutside)
                return false;

            return !await Context.TravelEstimateSet
                .AnyAsync(e => e.TaskId == task.Id.Value
                    && (e.DurationOffset - delta < 0 || e.DurationOffset - delta + e.DurationLength > length));
        }

        public virtual async System.Threading.Tasks.Task CreateBatchAsync(IEnumerable<Task> tasks)
        {
            if (tasks == null)
                throw new ArgumentNullException(nameof(tasks));

            await Context.TaskSet.AddRangeAsync(tasks.Select(t => DataHelper.GetData(t.GetSnapshot())).ToList());
        }

        public virtual async System.Threading.Tasks.Task CreateAsync(Task task)
        {
            if (task == null)
                throw new ArgumentNullException(nameof(task));

            await Context.TaskSet.AddAsync(DataHelper.GetData(task.GetSnapshot()));
        }

        /// <summary>
        /// Throws when no task has this id. Custom field values are loaded so the mapping can
        /// merge them.
        /// </summary>
        public virtual async System.Threading.Tasks.Task UpdateAsync(Task task)
        {
            if (task == null)
                throw new ArgumentNullException(nameof(task));

            var data = await GetQueryableTasks().SingleOrDefaultAsync(t => t.Id == task.Id.Value)
                ?? Context.TaskSet.Local.Single(t => t.Id == task.Id.Value);

            DataHelper.Map(data, task.GetSnapshot());
        }

        public virtual async System.Threading.Tasks.Task UpdateBatchAsync(IEnumerable<Task> tasks)
        {
            if (tasks == null)
                throw new ArgumentNullException(nameof(tasks));

            var snapshots = tasks.Select(t => t.GetSnapshot()).ToDictionary(s => s.Id);
            var ids = snapshots.Keys.ToList();

            foreach (var data in await GetQueryableTasks().Where(t => ids.Contains(t.Id)).ToListAsync())
            {
                DataHelper.Map(data, snapshots[data.Id]);
            }
        }

        public virtual async System.Threading.Tasks.Task DeleteAsync(IEnumerable<Task> aggregates)
        {
            if (aggregates == null)
                throw new ArgumentNullException(nameof(aggregates));

            var ids = aggregates.Select(t => t.Id.Value).ToList();
            if (ids.Count == 0)
                return;

            var data = await Context.TaskSet.Where(t => ids.Contains(t.Id)).ToArrayAsync();

            Context.TaskSet.RemoveRange(data);
        }

        private Task Convert(TaskData data, ITaskCache cache)
        {
            var id = new EntityId(data.Id);
            if (cache != null && cache.Exists(id))
                return cache[id];

            var task = Task.Factory.CreateFrom(DataHelper.GetSnapshot(data));
            cache?.Add(id, task);

            return task;
        }

        /// <summary>
        /// The snapshot of a task reads its breakdown structure element (for the proposal) and its
        /// custom field values.
        /// </summary>
        private IQueryable<TaskData> GetQueryableTasks()
        {
            return Context.TaskSet
                .Include(t => t.ProposalBreakdownStructure)
                .Include(t => t.TaskCustomFieldValues);
        }

        /// <summary>
        /// Stored rows less those deleted in this context, plus those added and not yet saved.
        /// </summary>
        private async Task<IEnumerable<TaskData>> FindTasksAsync(Expression<Func<TaskData, bool>> filter)
        {
            var stored = await GetQueryableTasks().Where(filter).ToListAsync();

            var added = Context.ChangeTracker.Entries<TaskData>()
                .Where(e => e.State == EntityState.Added)
                .Select(e => e.Entity)
                .ToList();

            foreach (var task in added.Where(t => t.ProposalBreakdownStructure == null))
            {
                task.ProposalBreakdownStructure = Context.ProposalBreakdownStructureSet.Local.SingleOrDefault(e => e.Id == task.ProposalBreakdownStructureId)
                    ?? await Context.ProposalBreakdownStructureSet.SingleOrDefaultAsync(e => e.Id == task.ProposalBreakdownStructureId);
            }

            return stored
                .Union(added.Where(t => t.ProposalBreakdownStructure != null).Where(filter.Compile()))
                .Where(t => Context.Entry(t).State != EntityState.Deleted)
                .ToList();
        }
    }
}
