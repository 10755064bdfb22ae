/*
 * Wraps an ITaskBOEAttachmentRepository and implements the same interface, adding a permission
 * check in front of each attachment write. CreateAsync, DeleteAsync, AddContentAsync and
 * CopyContentAsync each ask the inherited CanEditAsync about one EditAction on a
 * TaskBOEAttachment. They call the repository only when that check allows it, and otherwise return
 * without doing anything. AddContentAsync receives just an id, so it first loads the attachment
 * through the repository to have an entity to check. Lookups, content loading and the file-name
 * check pass straight through.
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
    public sealed class WorkflowTaskBOEAttachmentAssociatedUserEditManager : WorkflowAssociatedUserEditManager<TaskBOEAttachment>, ITaskBOEAttachmentRepository
    {
        private readonly ITaskBOEAttachmentRepository repository;

        public WorkflowTaskBOEAttachmentAssociatedUserEditManager(IServiceProvider provider, ITaskBOEAttachmentRepository repository) : base(provider)
        {
            // Fails fast on a null repository, since every member of this class forwards to it.
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task CreateAsync(TaskBOEAttachment taskBOEAttachment)
        {
            if (await CanEditAsync(EditAction.Create, taskBOEAttachment))
            {
                await repository.CreateAsync(taskBOEAttachment);
            }

        }

        public async Task DeleteAsync(TaskBOEAttachment taskBOEAttachment)
        {
            if (await CanEditAsync(EditAction.Delete, taskBOEAttachment))
            {
                await repository.DeleteAsync(taskBOEAttachment);
            }
        }

        /// <summary>
        /// The Guid is converted to EntityId for the resolve helper, which converts it back to Guid
        /// for the lookup; the attachment found is checked for Update, and the bytes then go to the
        /// repository under the original Guid.
        /// </summary>
        public async Task AddContentAsync(Guid taskBOEAttachmentId, byte[] content)
        {
            var current = await ResolveTaskBOEAttachmentAsync((EntityId)taskBOEAttachmentId);

            if (await CanEditAsync(EditAction.Update,current))
            {
                await repository.AddContentAsync(taskBOEAttachmentId, content);
            }

        }

        public async Task CopyContentAsync(TaskBOEAttachment source, TaskBOEAttachment target)
        {
            // Copying is treated as creating the target, so the Create action is checked on the
            // target alone; the source is not checked.
            if(await CanEditAsync(EditAction.Create, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task<IEnumerable<TaskBOEAttachment>> FindAllAsync(Guid proposal)
        {
            return await repository.FindAllAsync(proposal);
        }

        public async Task<TaskBOEAttachment> FindByAsync(Guid id)
        {
            return await repository.FindByAsync(id);
        }
        public async Task<IEnumerable<TaskBOEAttachment>> FindByTaskAsync(Guid taskId)
        {
            return await repository.FindByTaskAsync(taskId);
        }

        public async Task<TaskBOEAttachmentContent> Load(TaskBOEAttachment taskBOEAttachment)
        {
            return await repository.Load(taskBOEAttachment);
        }

        /// <summary>
        /// Passes through without a permission check, like the other reads in this class.
        /// </summary>
        public async Task<bool> NameExistsAsync(Guid task, string fileName)
        {
            return await repository.NameExistsAsync(task, fileName);
        }

        /// <summary>
        /// Looks the attachment up with FindByAsync and returns whatever the repository gives back,
        /// without a not-found check of its own.
        /// </summary>
        private async Task<TaskBOEAttachment> ResolveTaskBOEAttachmentAsync(EntityId taskBOEAttachmentId)
        {
            return await repository.FindByAsync((Guid)taskBOEAttachmentId);
        }


    }
}
