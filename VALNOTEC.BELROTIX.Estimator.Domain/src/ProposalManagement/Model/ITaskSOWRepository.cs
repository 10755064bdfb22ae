/*
 * Storage contract for TaskSOW records keyed by Guids, shaped like ITaskBOERepository. The body is
 * a separate TaskSOWContent that LoadAsync reads, UpdateAsync writes back and CopyContentAsync
 * copies between records.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ITaskSOWRepository : IRepository
    {
        Task<IEnumerable<TaskSOW>> FindAllAsync(Guid proposal);
        Task<TaskSOW> FindByTaskAsync(Guid taskId);
        Task<TaskSOW> FindByIdAsync(Guid id);
        System.Threading.Tasks.Task CreateAsync(TaskSOW taskSOW);
        /// <summary>
        /// Updates take the content object, not the TaskSOW itself.
        /// </summary>
        System.Threading.Tasks.Task UpdateAsync(TaskSOWContent taskSOW);
        Task<TaskSOWContent> LoadAsync(TaskSOW taskSOW);
        System.Threading.Tasks.Task CopyContentAsync(TaskSOW source, TaskSOW target);
    }
}
