using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// Guards the PBSBOE store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class PBSBOELockEditManager
        : LockEditManager<PBSBOE>, IPBSBOERepository
    {
        private IPBSBOERepository repository;

        public PBSBOELockEditManager(IServiceProvider provider, IPBSBOERepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        protected override IEditStrategy GetEditStrategy(EditAction action) => new PBSBOELockEditStrategy(provider);

        public async Task CopyContentAsync(PBSBOE source, PBSBOE target)
        {
            if (await CanEditAsync(EditAction.Update, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task UpdateAsync(PBSBOEContent content)
        {
            var aggregate = await ResolvePBSBOEAsync(content.OwnerId);

            if (await CanEditAsync(EditAction.Update, aggregate))
            {
                await repository.UpdateAsync(content);
            }
        }

        public async Task CreateAsync(PBSBOE taskBOE)
        {
            await repository.CreateAsync(taskBOE);
        }

        public async Task<IEnumerable<PBSBOE>> FindAllAsync(Guid proposal)
        {
            return await repository.FindAllAsync(proposal);
        }

        public async Task<PBSBOE> FindByPBSAsync(Guid taskId)
        {
            return await repository.FindByPBSAsync(taskId);
        }

        public async Task<PBSBOEContent> LoadAsync(PBSBOE taskBOE)
        {
            return await repository.LoadAsync(taskBOE);
        }

        public async Task<PBSBOE> FindByIdAsync(Guid id)
        {
            return await repository.FindByIdAsync(id);
        }

        private async Task<PBSBOE> ResolvePBSBOEAsync(EntityId id)
        {
            var aggregate = await FindByIdAsync(id.Value);

            if (aggregate == null) throw new PBSNotFoundException(id);

            return aggregate;
        }
    }
}
