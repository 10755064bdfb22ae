using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The PBSSOWAttachment store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class PBSSOWAttachmentRootEditManager : RootEditManager<IPBSSOWAttachmentRepository>, IPBSSOWAttachmentRepository
    {
        public PBSSOWAttachmentRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CreateAsync(PBSSOWAttachment taskSOWAttachment)
        {
            await repository.CreateAsync(taskSOWAttachment);
            ThrowIfAny();
        }

        public async Task DeleteAsync(PBSSOWAttachment taskSOWAttachment)
        {
            await repository.DeleteAsync(taskSOWAttachment);
            ThrowIfAny();
        }

        public async Task AddContentAsync(Guid taskSOWAttachmentId, byte[] content)
        {
            await repository.AddContentAsync(taskSOWAttachmentId, content);
            ThrowIfAny();
        }

        public async Task CopyContentAsync(PBSSOWAttachment source, PBSSOWAttachment target)
        {
            await repository.CopyContentAsync(source, target);
            ThrowIfAny();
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
    }
}
