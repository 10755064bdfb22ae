using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// Guards the PBSBOEAttachment store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class PBSBOEAttachmentLockEditManager
        : LockEditManager<PBSBOEAttachment>, IPBSBOEAttachmentRepository
    {
        private IPBSBOEAttachmentRepository repository;

        public PBSBOEAttachmentLockEditManager(IServiceProvider provider, IPBSBOEAttachmentRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        protected override IEditStrategy GetEditStrategy(EditAction action) => new PBSBOEAttachmentLockEditStrategy(provider);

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

        public async Task AddContentAsync(Guid taskBOEAttachmentId, byte[] content)
        {
            var attachment = await ResolvePBSBOEAttachmentAsync((SharedKernel.ValueObjects.EntityId)taskBOEAttachmentId);
            if (await CanEditAsync(EditAction.Update, attachment))
            {
                await repository.AddContentAsync(taskBOEAttachmentId, content);
            }
        }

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

        private async Task<PBSBOEAttachment> ResolvePBSBOEAttachmentAsync(SharedKernel.ValueObjects.EntityId taskBOEAttachmentId)
            => await repository.FindByAsync((Guid)taskBOEAttachmentId);
    }
}
