/*
 * Storage contract for the domain Task entity within a proposal. It offers a name check, lookups
 * by id through an ITaskCache, by name, by proposal, by a list of task ids or by PBS, and checks
 * for renaming and duration changes. All writes are asynchronous, in single and batch forms.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ITaskRepository : IRepository, IRepository<Task>
    {
        Task<bool> ExistsAsync(EntityId proposal, StandardName name);
        /// <summary>
        /// Task&lt;Task&gt; is a System.Threading.Tasks.Task wrapping the domain Task, because a
        /// bare Task resolves to this namespace's type.
        /// </summary>
        Task<Task> FindByAsync(EntityId id, ITaskCache cache);
        Task<Task> FindByNameAsync(EntityId proposal, StandardName name, ITaskCache cache = null);
        Task<IEnumerable<Task>> FindAllAsync(EntityId proposal);
        /// <summary>
        /// Overload taking task ids instead of a proposal id.
        /// </summary>
        Task<IEnumerable<Task>> FindAllAsync(IEnumerable<EntityId> tasks);
        Task<IEnumerable<Task>> FindAllByPBSAsync(EntityId pbs);
        Task<bool> HasTasksAsync(EntityId proposal);
        Task<bool> CanRenameAsync(Task task, StandardName name);
        Task<bool> CanChangeDurationAsync(Task task, DurationAdjustment adjustment);

        System.Threading.Tasks.Task CreateBatchAsync(IEnumerable<Task> tasks);
        System.Threading.Tasks.Task CreateAsync(Task task);
        System.Threading.Tasks.Task UpdateAsync(Task task);
        System.Threading.Tasks.Task UpdateBatchAsync(IEnumerable<Task> tasks);
    }
}
