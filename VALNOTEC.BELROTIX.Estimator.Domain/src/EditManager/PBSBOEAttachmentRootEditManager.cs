using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The PBSBOEAttachment store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class PBSBOEAttachmentRootEditManager : RootEditManager<IPBSBOEAttachmentRepository>, IPBSBOEAttachmentRepository
    {
        public PBSBOEAttachmentRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CreateAsync(PBSBOEAttachment taskBOEAttachment)
        {
            await repository.CreateAsync(taskBOEAttachment);
            ThrowIfAny();
        }

        public async Task DeleteAsync(PBSBOEAttachment taskBOEAttachment)
        {
            await repository.DeleteAsync(taskBOEAttachment);
            ThrowIfAny();
        }

        public async Task AddContentAsync(Guid taskBOEAttachmentId, byte[] content)
        {
            await repository.AddContentAsync(taskBOEAttachmentId, content);
            ThrowIfAny();
        }

        public async Task CopyContentAsync(PBSBOEAttachment source, PBSBOEAttachment target)
        {
            await repository.CopyContentAsync(source, target);
            ThrowIfAny();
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
    }
}
