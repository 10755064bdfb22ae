using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The TaskSOW store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class TaskSOWRootEditManager : RootEditManager<ITaskSOWRepository>, ITaskSOWRepository
    {
        public TaskSOWRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CopyContentAsync(TaskSOW source, TaskSOW target)
        {
            await repository.CopyContentAsync(source, target);
            ThrowIfAny();
        }

        public async Task CreateAsync(TaskSOW taskSOW)
        {
            await repository.CreateAsync(taskSOW);
            ThrowIfAny();
        }

        public async Task UpdateAsync(TaskSOWContent content)
        {
            await repository.UpdateAsync(content);
            ThrowIfAny();
        }

        public async Task<IEnumerable<TaskSOW>> FindAllAsync(System.Guid proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<TaskSOW> FindByTaskAsync(Guid taskId)
            => await repository.FindByTaskAsync(taskId);

        public async Task<TaskSOWContent> LoadAsync(TaskSOW taskSOW)
            => await repository.LoadAsync(taskSOW);

        public async Task<TaskSOW> FindByIdAsync(Guid id)
            => await repository.FindByIdAsync(id);
    }
}
