using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The PBSBOE store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class PBSBOERootEditManager : RootEditManager<IPBSBOERepository>, IPBSBOERepository
    {
        public PBSBOERootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task CopyContentAsync(PBSBOE source, PBSBOE target)
        {
            await repository.CopyContentAsync(source, target);
            ThrowIfAny();
        }

        public async Task UpdateAsync(PBSBOEContent content)
        {
            await repository.UpdateAsync(content);
            ThrowIfAny();
        }

        public async Task CreateAsync(PBSBOE taskBOE)
        {
            await repository.CreateAsync(taskBOE);
            ThrowIfAny();
        }

        public async Task<IEnumerable<PBSBOE>> FindAllAsync(Guid proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<PBSBOE> FindByPBSAsync(Guid taskId)
            => await repository.FindByPBSAsync(taskId);

        public async Task<PBSBOEContent> LoadAsync(PBSBOE taskBOE)
            => await repository.LoadAsync(taskBOE);

        public async Task<PBSBOE> FindByIdAsync(Guid id)
            => await repository.FindByIdAsync(id);
    }
}
