/*
 * Adds an edit-permission layer over an ITaskSOWAttachmentRepository and implements that interface
 * itself, so it can stand in for the repository. Each write runs the inherited CanEditAsync for
 * one EditAction on a TaskSOWAttachment: Create for CreateAsync, Delete for DeleteAsync, Update
 * for AddContentAsync and Create for CopyContentAsync. The repository is called only when that
 * check passes; otherwise nothing happens and no error is raised here. AddContentAsync first
 * fetches the attachment by id, because only an id is supplied.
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
    public sealed class WorkflowTaskSOWAttachmentAssociatedUserEditManager : WorkflowAssociatedUserEditManager<TaskSOWAttachment>, ITaskSOWAttachmentRepository
    {
        private readonly ITaskSOWAttachmentRepository repository;

        public WorkflowTaskSOWAttachmentAssociatedUserEditManager(IServiceProvider provider, ITaskSOWAttachmentRepository repository) : base(provider)
        {
            // Throws ArgumentNullException at construction if no repository is given, since all
            // work is delegated to it.
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task CreateAsync(TaskSOWAttachment taskSOWAttachment)
        {
            if (await CanEditAsync(EditAction.Create, taskSOWAttachment))
            {
                await repository.CreateAsync(taskSOWAttachment);
            }

        }

        public async Task DeleteAsync(TaskSOWAttachment taskSOWAttachment)
        {
            if (await CanEditAsync(EditAction.Delete, taskSOWAttachment))
            {
                await repository.DeleteAsync(taskSOWAttachment);
            }
        }

        /// <summary>
        /// Only an id arrives, so the attachment is fetched and checked for Update before the bytes
        /// are handed to the repository with the same id.
        /// </summary>
        public async Task AddContentAsync(Guid taskSOWAttachmentId, byte[] content)
        {
            var current = await ResolveTaskSOWAttachmentAsync((EntityId)taskSOWAttachmentId);

            if (await CanEditAsync(EditAction.Update,current))
            {
                await repository.AddContentAsync(taskSOWAttachmentId, content);
            }

        }

        public async Task CopyContentAsync(TaskSOWAttachment source, TaskSOWAttachment target)
        {
            // Checks Create rather than Update on the target, so copying needs the same right as
            // adding a new attachment; the source is not checked.
            if(await CanEditAsync(EditAction.Create, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task<IEnumerable<TaskSOWAttachment>> FindAllAsync(Guid proposal)
        {
            return await repository.FindAllAsync(proposal);
        }

        public async Task<TaskSOWAttachment> FindByAsync(Guid id)
        {
            return await repository.FindByAsync(id);
        }
        public async Task<IEnumerable<TaskSOWAttachment>> FindByTaskAsync(Guid taskId)
        {
            return await repository.FindByTaskAsync(taskId);
        }

        public async Task<TaskSOWAttachmentContent> Load(TaskSOWAttachment taskSOWAttachment)
        {
            return await repository.Load(taskSOWAttachment);
        }

        /// <summary>
        /// Reads such as this name check are forwarded unchecked.
        /// </summary>
        public async Task<bool> NameExistsAsync(Guid task, string fileName)
        {
            return await repository.NameExistsAsync(task, fileName);
        }

        /// <summary>
        /// Converts the EntityId back to Guid and returns the repository's FindByAsync result
        /// unchanged.
        /// </summary>
        private async Task<TaskSOWAttachment> ResolveTaskSOWAttachmentAsync(EntityId taskSOWAttachmentId)
        {
            return await repository.FindByAsync((Guid)taskSOWAttachmentId);
        }


    }
}
