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
    /// The TaskBOE store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class TaskBOERootEditManager : RootEditManager<ITaskBOERepository>, ITaskBOERepository
    {
        public TaskBOERootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CopyContentAsync(TaskBOE source, TaskBOE target)
        {
            await repository.CopyContentAsync(source, target);
            ThrowIfAny();
        }

        public async Task CreateAsync(TaskBOE taskBOE)
        {
            await repository.CreateAsync(taskBOE);
            ThrowIfAny();
        }

        public async Task UpdateAsync(TaskBOEContent content)
        {
            await repository.UpdateAsync(content);
            ThrowIfAny();
        }

        public async Task<IEnumerable<TaskBOE>> FindAllAsync(System.Guid proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<TaskBOE> FindByTaskAsync(Guid taskId)
            => await repository.FindByTaskAsync(taskId);

        public async Task<TaskBOEContent> LoadAsync(TaskBOE taskBOE)
            => await repository.LoadAsync(taskBOE);

        public async Task<TaskBOE> FindByIdAsync(Guid id)
            => await repository.FindByIdAsync(id);
    }
}
