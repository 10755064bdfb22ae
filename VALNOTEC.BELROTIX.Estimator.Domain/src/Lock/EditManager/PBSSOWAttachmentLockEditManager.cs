using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// Guards the PBSSOWAttachment store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class PBSSOWAttachmentLockEditManager
        : LockEditManager<PBSSOWAttachment>, IPBSSOWAttachmentRepository
    {
        private IPBSSOWAttachmentRepository repository;

        public PBSSOWAttachmentLockEditManager(IServiceProvider provider, IPBSSOWAttachmentRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        protected override IEditStrategy GetEditStrategy(EditAction action) => new PBSSOWAttachmentLockEditStrategy(provider);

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

        public async Task AddContentAsync(Guid taskSOWAttachmentId, byte[] content)
        {
            var attachment = await ResolvePBSSOWAttachmentAsync((SharedKernel.ValueObjects.EntityId)taskSOWAttachmentId);
            if (await CanEditAsync(EditAction.Update, attachment))
            {
                await repository.AddContentAsync(taskSOWAttachmentId, content);
            }
        }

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

        private async Task<PBSSOWAttachment> ResolvePBSSOWAttachmentAsync(SharedKernel.ValueObjects.EntityId taskSOWAttachmentId)
            => await repository.FindByAsync((Guid)taskSOWAttachmentId);
    }
}
