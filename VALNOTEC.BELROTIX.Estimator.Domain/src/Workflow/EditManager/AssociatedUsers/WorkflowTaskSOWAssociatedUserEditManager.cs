/*
 * Guards writes to TaskSOW records behind an edit-permission check, while exposing the same
 * ITaskSOWRepository interface as the repository it wraps. Create, update and copy each ask the
 * inherited CanEditAsync about the matching EditAction on a TaskSOW. They pass the call on only
 * when that check succeeds and silently skip it otherwise. Find and load calls are forwarded
 * unchanged. UpdateAsync depends on ResolveTaskSOWAsync to turn the content's owner id into an
 * entity before the check can run.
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
    public sealed class WorkflowTaskSOWAssociatedUserEditManager : WorkflowAssociatedUserEditManager<TaskSOW>, ITaskSOWRepository
    {
        private readonly ITaskSOWRepository repository;

        public WorkflowTaskSOWAssociatedUserEditManager(IServiceProvider provider, ITaskSOWRepository repository) : base(provider)
        {
            // Rejects a null repository immediately so a misconfigured instance cannot be built.
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }



        public async Task CopyContentAsync(TaskSOW source, TaskSOW target)
        {
            // Permission is judged on the target only, as an Update, since that is the record
            // being overwritten; the source is read without a check.
            if (await CanEditAsync(EditAction.Update, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task CreateAsync(TaskSOW taskSOW)
        {
            if (await CanEditAsync(EditAction.Create, taskSOW))
            {
                await repository.CreateAsync(taskSOW);
            }
        }

        public async Task UpdateAsync(TaskSOWContent content)
        {

            // The owner is resolved before the check because CanEditAsync needs the TaskSOW
            // itself; an unknown owner id ends the call with TaskNotFoundException and no update.
            var current = await ResolveTaskSOWAsync(content.OwnerId);

            if (await CanEditAsync(EditAction.Update,current))
            {
                await repository.UpdateAsync(content);
            }

        }


        public async Task<IEnumerable<TaskSOW>> FindAllAsync(System.Guid proposal)
        {
            return await repository.FindAllAsync(proposal);
        }

        public async Task<TaskSOW> FindByTaskAsync(Guid taskId)
        {
            return await repository.FindByTaskAsync(taskId);
        }

        public async Task<TaskSOWContent> LoadAsync(TaskSOW taskSOW)
        {
            return await repository.LoadAsync(taskSOW);
        }


        public async Task<TaskSOW> FindByIdAsync(Guid id)
        {
            return await repository.FindByIdAsync(id);
        }
        /// <summary>
        /// Loads by the EntityId's Value through FindByIdAsync and converts a null result into
        /// TaskNotFoundException, so the returned TaskSOW is never null.
        /// </summary>
        private async Task<TaskSOW> ResolveTaskSOWAsync(EntityId id)
        {
            var exists = await FindByIdAsync(id.Value);

            if (exists == null)
            {

                throw new TaskNotFoundException(id);
            }

            return exists;

        }

    }
}
