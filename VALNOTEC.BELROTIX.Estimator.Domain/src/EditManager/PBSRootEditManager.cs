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

namespace VALNOTEC.BELROTIX.Estimator.Domain.EditManager
{
    /// <summary>
    /// The PBS store as callers receive it: every call goes to the layers below, and after a
    /// write the edits they refused are raised together.
    /// </summary>
    public sealed class PBSRootEditManager : RootEditManager<IProposalBreakdownStructureRepository>, IProposalBreakdownStructureRepository
    {
        public PBSRootEditManager(IServiceProvider provider, IEditManager editManager) : base(provider, editManager)
        {
        }

        public async Task<IEnumerable<CopyResult>> CopyAsync(EntityId userId, EntityId sourceId, EntityId newId, EntityId parentId, PBSName newPBSName, StandardText newDescription, bool copyChildren, bool copyTasks, bool copyResources, bool copyTrips, bool copyEstimates)
        {
            var result = await repository.CopyAsync(userId, sourceId, newId, parentId, newPBSName, newDescription, copyChildren, copyTasks, copyResources, copyTrips, copyEstimates);
            ThrowIfAny();
            return result;
        }

        public async Task DeleteAsync(IEnumerable<ProposalBreakdownStructure> aggregates)
        {
            await repository.DeleteAsync(aggregates);
            ThrowIfAny();
        }

        public async Task UpdateAsync(ProposalBreakdownStructure element)
        {
            await repository.UpdateAsync(element);
            ThrowIfAny();
        }

        public async Task CreateAsync(ProposalBreakdownStructure element)
        {
            await repository.CreateAsync(element);
            ThrowIfAny();
        }

        public async Task CreateBatchAsync(IEnumerable<ProposalBreakdownStructure> elements)
        {
            await repository.CreateBatchAsync(elements);
            ThrowIfAny();
        }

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
