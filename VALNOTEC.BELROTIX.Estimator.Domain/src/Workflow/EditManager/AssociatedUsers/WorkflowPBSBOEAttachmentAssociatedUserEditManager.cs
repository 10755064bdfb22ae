/*
 * Wraps a PBS BOE attachment repository so that writes happen only when the workflow edit check
 * inherited from WorkflowAssociatedUserEditManager allows them, while reads are forwarded
 * unchanged. Each write calls CanEditAsync with an EditAction and the affected attachment, and
 * calls the repository only on a true result. A false result ends the call quietly: the caller
 * gets no exception and no return value saying the write was skipped. Adding content by id first
 * loads the attachment, so the check has an entity to inspect.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class WorkflowPBSBOEAttachmentAssociatedUserEditManager : WorkflowAssociatedUserEditManager<PBSBOEAttachment>, IPBSBOEAttachmentRepository
    {
        /// <summary>
        /// Inner repository that does the actual storage work; the constructor rejects null, so it
        /// is always set afterwards.
        /// </summary>
        private IPBSBOEAttachmentRepository repository;

        public WorkflowPBSBOEAttachmentAssociatedUserEditManager(IServiceProvider provider, IPBSBOEAttachmentRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task CreateAsync(PBSBOEAttachment taskBOEAttachment)
        {
            if (await CanEditAsync(EditAction.Create, taskBOEAttachment))
            {
                await repository.CreateAsync(taskBOEAttachment);
            }
        }

        public async Task DeleteAsync(PBSBOEAttachment taskBOEAttachment)
        {
            if (await CanEditAsync(EditAction.Delete, taskBOEAttachment))
            {
                await repository.DeleteAsync(taskBOEAttachment);
            }
        }

        /// <summary>
        /// Only an id arrives here, so the attachment is fetched first to give CanEditAsync an
        /// entity; whatever FindByAsync returns is passed to the check as is.
        /// </summary>
        public async Task AddContentAsync(Guid taskBOEAttachmentId, byte[] content)
        {
            var attachment = await ResolvePBSBOEAttachmentAsync((SharedKernel.ValueObjects.EntityId)taskBOEAttachmentId);
            if (await CanEditAsync(EditAction.Update, attachment))
            {
                await repository.AddContentAsync(taskBOEAttachmentId, content);
            }
        }

        /// <summary>
        /// Permission is checked as a Create on the target only; the source attachment is not
        /// checked.
        /// </summary>
        public async Task CopyContentAsync(PBSBOEAttachment source, PBSBOEAttachment target)
        {
            if (await CanEditAsync(EditAction.Create, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task<IEnumerable<PBSBOEAttachment>> FindAllAsync(Guid proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<PBSBOEAttachment> FindByAsync(Guid id)
            => await repository.FindByAsync(id);

        public async Task<IEnumerable<PBSBOEAttachment>> FindByPBSAsync(Guid taskId)
            => await repository.FindByPBSAsync(taskId);

        public async Task<PBSBOEAttachmentContent> Load(PBSBOEAttachment taskBOEAttachment)
            => await repository.Load(taskBOEAttachment);

        public async Task<bool> NameExistsAsync(Guid task, string fileName)
            => await repository.NameExistsAsync(task, fileName);

        /// <summary>
        /// Turns the EntityId back into a Guid for FindByAsync and adds no not-found handling of
        /// its own.
        /// </summary>
        private async Task<PBSBOEAttachment> ResolvePBSBOEAttachmentAsync(SharedKernel.ValueObjects.EntityId taskBOEAttachmentId)
            => await repository.FindByAsync((Guid)taskBOEAttachmentId);
    }
}
