/*
 * Wraps the PBSBOE repository so that content changes are allowed only when the workflow
 * associated-user check of the base class grants an update on the owning aggregate. Creation and
 * all reads are forwarded unchanged. Denied updates are skipped without an exception, and a
 * missing owner makes UpdateAsync throw.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class WorkflowPBSBOEAssociatedUserEditManager : WorkflowAssociatedUserEditManager<PBSBOE>, IPBSBOERepository
    {
        private IPBSBOERepository repository;

        public WorkflowPBSBOEAssociatedUserEditManager(IServiceProvider provider, IPBSBOERepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task CopyContentAsync(PBSBOE source, PBSBOE target)
        {
            // Only the target is checked, because it is the one written; the source is only read.
            if (await CanEditAsync(EditAction.Update, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task UpdateAsync(PBSBOEContent content)
        {
            // The content object is not checked itself. Its owner aggregate is loaded by OwnerId
            // so the check runs against the PBSBOE, and a missing owner throws
            // PBSNotFoundException before any write.
            var aggregate = await ResolvePBSBOEAsync(content.OwnerId);

            if (await CanEditAsync(EditAction.Update, aggregate))
            {
                await repository.UpdateAsync(content);
            }
        }

        public async Task CreateAsync(PBSBOE taskBOE)
        {
            // Unlike the other writes here, creation goes straight to the repository with no edit
            // check.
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

        /// <summary>
        /// Turns a null lookup result into PBSNotFoundException, so callers always get an aggregate
        /// back.
        /// </summary>
        private async Task<PBSBOE> ResolvePBSBOEAsync(EntityId id)
        {
            var aggregate = await FindByIdAsync(id.Value);

            if (aggregate == null) throw new PBSNotFoundException(id);

            return aggregate;
        }
    }
}
