/*
 * Puts the workflow edit check in front of updates and deletes of proposal breakdown structure
 * elements, and passes copying, creation and every query straight to the wrapped repository.
 * Deletion works on a batch. The base class's BeginEditAsync splits the elements into succeeded
 * and failed results, the repository deletes only the succeeded ones, and the failed results go to
 * RecordFailed. A single update instead uses CanEditAsync and is skipped silently when refused.
 * Lookups that take an optional IProposalBreakdownStructureCache pass it on unchanged, null
 * included.
 */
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

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class WorkflowProposalBreakdownStructureAssociatedUserEditManager : WorkflowAssociatedUserEditManager<ProposalBreakdownStructure>, IProposalBreakdownStructureRepository
    {
        /// <summary>
        /// Inner repository doing the storage work; the constructor rejects null, so it is always
        /// set afterwards.
        /// </summary>
        private IProposalBreakdownStructureRepository repository;

        public WorkflowProposalBreakdownStructureAssociatedUserEditManager(IServiceProvider provider, IProposalBreakdownStructureRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Copying is not gated here; all eleven arguments, including the five copy flags, reach
        /// the repository unchanged.
        /// </summary>
        public async Task<IEnumerable<CopyResult>> CopyAsync(EntityId userId, EntityId sourceId, EntityId newId, EntityId parentId, PBSName newPBSName, StandardText newDescription, bool copyChildren, bool copyTasks, bool copyResources, bool copyTrips, bool copyEstimates)
            => await repository.CopyAsync(userId, sourceId, newId, parentId, newPBSName, newDescription, copyChildren, copyTasks, copyResources, copyTrips, copyEstimates);

        /// <summary>
        /// For example, deleting three elements of which one is refused sends the other two to the
        /// repository and the refused one's result to RecordFailed.
        /// </summary>
        public async Task DeleteAsync(IEnumerable<ProposalBreakdownStructure> aggregates)
        {
            var editResult = await BeginEditAsync(EditAction.Delete, aggregates.ToArray());
            await repository.DeleteAsync(editResult.GetSucceeded<ProposalBreakdownStructure>());
            // Failures are recorded only after the repository call returns, so an exception from
            // the delete leaves them unrecorded.
            RecordFailed(editResult.GetFailed<WorkflowAssociatedUserBeginEditResult>().ToArray());
        }

        public async Task UpdateAsync(ProposalBreakdownStructure element)
        {
            if (await CanEditAsync(EditAction.Update, element))
            {
                await repository.UpdateAsync(element);
            }
        }

        /// <summary>
        /// Creation, single or batch, skips the edit check entirely.
        /// </summary>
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

        /// <summary>
        /// The cast routes the call through IRepository&lt;ProposalBreakdownStructure&gt;'s
        /// one-argument FindByAsync rather than the cache-taking overload above.
        /// </summary>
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
