/*
 * Puts an edit-permission gate in front of an ITaskBOERepository for TaskBOE records, and
 * implements that same interface so it can be used wherever the repository is expected. Each write
 * asks the inherited CanEditAsync whether a given EditAction is allowed on the affected TaskBOE.
 * It forwards to the wrapped repository only when the answer is true; otherwise the call completes
 * quietly with nothing written. Reads go straight to the repository without any check.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class WorkflowTaskBOEAssociatedUserEditManager : WorkflowAssociatedUserEditManager<TaskBOE>, ITaskBOERepository
    {
        private readonly ITaskBOERepository repository;

        public WorkflowTaskBOEAssociatedUserEditManager(IServiceProvider provider, ITaskBOERepository repository) : base(provider)
        {
            // A null repository fails here at construction rather than on the first forwarded
            // call; the provider is handed to the base class as is.
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }



        public async Task CopyContentAsync(TaskBOE source, TaskBOE target)
        {
            // Only the target is checked, as an Update, because it is the record whose content
            // changes; the source is passed to the repository without a permission check.
            if (await CanEditAsync(EditAction.Update, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task CreateAsync(TaskBOE taskBOE)
        {
            if (await CanEditAsync(EditAction.Create, taskBOE))
            {
                await repository.CreateAsync(taskBOE);
            }
        }

        public async Task UpdateAsync(TaskBOEContent content)
        {
            // The content carries only its owner's id, so the owning TaskBOE is loaded first to
            // give CanEditAsync an entity to judge; a missing owner throws TaskNotFoundException
            // before anything is written.
            var current = await ResolveTaskBOE(content.OwnerId);

            if (await CanEditAsync(EditAction.Update,current))
            {
                await repository.UpdateAsync(content);
            }
        }


        public async Task<IEnumerable<TaskBOE>> FindAllAsync(System.Guid proposal)
        {
            return await repository.FindAllAsync(proposal);
        }

        public async Task<TaskBOE> FindByTaskAsync(Guid taskId)
        {
            return await repository.FindByTaskAsync(taskId);
        }

        public async Task<TaskBOEContent> LoadAsync(TaskBOE taskBOE)
        {
            return await repository.LoadAsync(taskBOE);
        }


        public async Task<TaskBOE> FindByIdAsync(Guid id)
        {
            return await repository.FindByIdAsync(id);
        }
        /// <summary>
        /// Turns an EntityId into a loaded TaskBOE through FindByIdAsync, throwing
        /// TaskNotFoundException with that id when the lookup returns null, so callers never
        /// receive null.
        /// </summary>
        private async Task<TaskBOE> ResolveTaskBOE(EntityId id)
        {
            var exists = await FindByIdAsync(id.Value);

            if(exists == null)
            {

                throw new TaskNotFoundException(id);
            }

            return exists;

        }

    }
}
