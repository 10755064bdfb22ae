using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// Guards the PBSSOW store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class PBSSOWLockEditManager
        : LockEditManager<PBSSOW>, IPBSSOWRepository
    {
        private IPBSSOWRepository repository;

        public PBSSOWLockEditManager(IServiceProvider provider, IPBSSOWRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        protected override IEditStrategy GetEditStrategy(EditAction action) => new PBSSOWLockEditStrategy(provider);

        public async Task CopyContentAsync(PBSSOW source, PBSSOW target)
        {
            if (await CanEditAsync(EditAction.Update, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task UpdateAsync(PBSSOWContent content)
        {
            var sow = await ResolvePBSSOWAsync(content.OwnerId);
            if (await CanEditAsync(EditAction.Update, sow))
            {
                await repository.UpdateAsync(content);
            }
        }

        public async Task CreateAsync(PBSSOW taskSOW)
            => await repository.CreateAsync(taskSOW);

        public async Task<IEnumerable<PBSSOW>> FindAllAsync(Guid proposal)
            => await repository.FindAllAsync(proposal);

        public async Task<PBSSOW> FindByPBSAsync(Guid taskId)
            => await repository.FindByPBSAsync(taskId);

        public async Task<PBSSOWContent> LoadAsync(PBSSOW taskSOW)
            => await repository.LoadAsync(taskSOW);

        public async Task<PBSSOW> FindByIdAsync(Guid id)
            => await repository.FindByIdAsync(id);

        private async Task<PBSSOW> ResolvePBSSOWAsync(SharedKernel.ValueObjects.EntityId id)
        {
            var sow = await FindByIdAsync(id.Value);
            if (sow == default)
            {
                throw new PBSNotFoundException(id);
            }

            return sow;
        }
    }
}
