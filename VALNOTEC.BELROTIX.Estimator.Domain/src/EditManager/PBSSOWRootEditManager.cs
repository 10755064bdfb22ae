using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The PBSSOW store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class PBSSOWRootEditManager : RootEditManager<IPBSSOWRepository>, IPBSSOWRepository
    {
        public PBSSOWRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CopyContentAsync(PBSSOW source, PBSSOW target)
        {
            await repository.CopyContentAsync(source, target);
            ThrowIfAny();
        }

        public async Task UpdateAsync(PBSSOWContent content)
        {
            await repository.UpdateAsync(content);
            ThrowIfAny();
        }

        public async Task CreateAsync(PBSSOW taskSOW)
        {
            await repository.CreateAsync(taskSOW);
            ThrowIfAny();
        }

        public async Task<IEnumerable<PBSSOW>> FindAllAsync(Guid proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<PBSSOW> FindByPBSAsync(Guid taskId)
            => await repository.FindByPBSAsync(taskId);

        public async Task<PBSSOWContent> LoadAsync(PBSSOW taskSOW)
            => await repository.LoadAsync(taskSOW);

        public async Task<PBSSOW> FindByIdAsync(Guid id)
            => await repository.FindByIdAsync(id);
    }
}
