/*
 * Puts the inherited workflow edit check in front of every write to PBS statement-of-work
 * attachments, and forwards lookups, loading and name checks unchanged to the wrapped repository.
 * Create and delete check the attachment passed in. Adding content checks an attachment fetched by
 * its id, and copying content checks only the target. Any write refused by CanEditAsync returns
 * normally without touching storage, so callers cannot tell a skipped write from a completed one.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class WorkflowPBSSOWAttachmentAssociatedUserEditManager : WorkflowAssociatedUserEditManager<PBSSOWAttachment>, IPBSSOWAttachmentRepository
    {
        /// <summary>
        /// Inner repository that performs storage; the constructor rejects null, so it is always
        /// set afterwards.
        /// </summary>
        private IPBSSOWAttachmentRepository repository;

        public WorkflowPBSSOWAttachmentAssociatedUserEditManager(IServiceProvider provider, IPBSSOWAttachmentRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// The new attachment itself is checked as a Create before it is stored.
        /// </summary>
        public async Task CreateAsync(PBSSOWAttachment taskSOWAttachment)
        {
            if (await CanEditAsync(EditAction.Create, taskSOWAttachment))
            {
                await repository.CreateAsync(taskSOWAttachment);
            }
        }

        public async Task DeleteAsync(PBSSOWAttachment taskSOWAttachment)
        {
            if (await CanEditAsync(EditAction.Delete, taskSOWAttachment))
            {
                await repository.DeleteAsync(taskSOWAttachment);
            }
        }

        /// <summary>
        /// The id is resolved to an attachment first because CanEditAsync needs an entity; the
        /// lookup result goes to the check unchanged, even if nothing was found.
        /// </summary>
        public async Task AddContentAsync(Guid taskSOWAttachmentId, byte[] content)
        {
            var attachment = await ResolvePBSSOWAttachmentAsync((SharedKernel.ValueObjects.EntityId)taskSOWAttachmentId);
            if (await CanEditAsync(EditAction.Update, attachment))
            {
                await repository.AddContentAsync(taskSOWAttachmentId, content);
            }
        }

        /// <summary>
        /// Only the target is checked, as a Create; reading from the source needs no permission
        /// here.
        /// </summary>
        public async Task CopyContentAsync(PBSSOWAttachment source, PBSSOWAttachment target)
        {
            if (await CanEditAsync(EditAction.Create, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task<IEnumerable<PBSSOWAttachment>> FindAllAsync(Guid proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<PBSSOWAttachment> FindByAsync(Guid id)
            => await repository.FindByAsync(id);

        public async Task<IEnumerable<PBSSOWAttachment>> FindByPBSAsync(Guid taskId)
            => await repository.FindByPBSAsync(taskId);

        public async Task<PBSSOWAttachmentContent> LoadAsync(PBSSOWAttachment taskSOWAttachment)
            => await repository.LoadAsync(taskSOWAttachment);

        public async Task<bool> NameExistsAsync(Guid task, string fileName)
            => await repository.NameExistsAsync(task, fileName);

        /// <summary>
        /// Converts the EntityId back to a Guid and delegates to FindByAsync, with no not-found
        /// handling.
        /// </summary>
        private async Task<PBSSOWAttachment> ResolvePBSSOWAttachmentAsync(SharedKernel.ValueObjects.EntityId taskSOWAttachmentId)
            => await repository.FindByAsync((Guid)taskSOWAttachmentId);
    }
}
