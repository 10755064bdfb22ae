/*
 * Storage contract for TaskBOE records keyed by Guids, where FindByTaskAsync returns a single
 * TaskBOE for a task. The body is a separate TaskBOEContent that LoadAsync reads for a TaskBOE,
 * UpdateAsync writes back, and CopyContentAsync copies between two records.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ITaskBOERepository : IRepository
    {
        Task<IEnumerable<TaskBOE>> FindAllAsync(Guid proposal);
        Task<TaskBOE> FindByTaskAsync(Guid taskId);
        Task<TaskBOE> FindByIdAsync(Guid id);

        System.Threading.Tasks.Task CreateAsync(TaskBOE taskBOE);
        /// <summary>
        /// Updates take the content object, not the TaskBOE itself.
        /// </summary>
        System.Threading.Tasks.Task UpdateAsync(TaskBOEContent content);
        Task<TaskBOEContent> LoadAsync(TaskBOE taskBOE);
        System.Threading.Tasks.Task CopyContentAsync(TaskBOE source, TaskBOE target);
    }
}
