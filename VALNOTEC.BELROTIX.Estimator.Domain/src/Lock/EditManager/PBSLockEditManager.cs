using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// Guards the PBS store with record locks: the writes reach the store only for items that pass
    /// the lock check, while reads go straight through.
    /// </summary>
    public sealed class PBSLockEditManager
        : LockEditManager<ProposalBreakdownStructure>, IProposalBreakdownStructureRepository
    {
        private IProposalBreakdownStructureRepository repository;

        public PBSLockEditManager(IServiceProvider provider, IProposalBreakdownStructureRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        protected override IEditStrategy GetEditStrategy(EditAction action) => new PBSLockEditStrategy(provider);

        public async Task<IEnumerable<CopyResult>> CopyAsync(EntityId userId, EntityId sourceId, EntityId newId, EntityId parentId, PBSName newPBSName, StandardText newDescription, bool copyChildren, bool copyTasks, bool copyResources, bool copyTrips, bool copyEstimates)
            => await repository.CopyAsync(userId, sourceId, newId, parentId, newPBSName, newDescription, copyChildren, copyTasks, copyResources, copyTrips, copyEstimates);

        public async Task DeleteAsync(IEnumerable<ProposalBreakdownStructure> aggregates)
        {
            var editResult = await BeginEditAsync(EditAction.Delete, aggregates.ToArray());
            await repository.DeleteAsync(editResult.GetSucceeded<ProposalBreakdownStructure>());
            RecordFailed(editResult.GetFailed<LockBeginEditResult>().ToArray());
        }

        public async Task UpdateAsync(ProposalBreakdownStructure element)
        {
            if (await CanEditAsync(EditAction.Update, element))
            {
                await repository.UpdateAsync(element);
            }
        }

        public async Task CreateAsync(ProposalBreakdownStructure element)
            => await repository.CreateAsync(element);

        public async Task CreateBatchAsync(IEnumerable<ProposalBreakdownStructure> elements)
            => await repository.CreateBatchAsync(elements);

        public async Task<bool> CanRenameAsync(EntityId proposal, EntityId element, ElementName name)
            => await repository.CanRenameAsync(proposal, element, name);

        public async Task<bool> ExistsAsync(EntityId proposal, ElementName name)
            => await repository.ExistsAsync(proposal, name);

        public async Task<bool> ExistsAsync(EntityId proposal, EntityId element)
            => await repository.ExistsAsync(proposal, element);

        public async Task<IEnumerable<ProposalBreakdownStructure>> FindAllAsync(EntityId proposal, IProposalBreakdownStructureCache cache = null)
            => await repository.FindAllAsync(proposal, cache);

        public async Task<ProposalBreakdownStructure> FindByAsync(EntityId id, IProposalBreakdownStructureCache cache)
            => await repository.FindByAsync(id, cache);

        public async Task<ProposalBreakdownStructure> FindByAsync(EntityId id)
            => await ((IRepository<ProposalBreakdownStructure>)repository).FindByAsync(id);

        public async Task<ProposalBreakdownStructure> FindByNameAsync(EntityId proposal, ElementName name, IProposalBreakdownStructureCache cache = null)
            => await repository.FindByNameAsync(proposal, name, cache);

        public async Task<IEnumerable<ProposalBreakdownStructure>> FindByParent(EntityId proposal, EntityId parentId, IProposalBreakdownStructureCache cache = null)
            => await repository.FindByParent(proposal, parentId, cache);

        public async Task<bool> HasEstimateData(EntityId element)
            => await repository.HasEstimateData(element);

        public async Task<bool> IsChildAsync(ProposalBreakdownStructure element, ProposalBreakdownStructure parent)
            => await repository.IsChildAsync(element, parent);
    }
}
