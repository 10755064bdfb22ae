/*
 * Guards writes to PBS statements of work with the inherited workflow edit check, and forwards
 * creation and all lookups straight to the wrapped repository. A content update carries only an
 * owner id, so the owning statement of work is loaded first. If it is missing,
 * PBSNotFoundException is thrown before any permission check runs. When CanEditAsync returns
 * false, the write is skipped without notice to the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class WorkflowPBSSOWAssociatedUserEditManager : WorkflowAssociatedUserEditManager<PBSSOW>, IPBSSOWRepository
    {
        private IPBSSOWRepository repository;

        public WorkflowPBSSOWAssociatedUserEditManager(IServiceProvider provider, IPBSSOWRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Copying is checked as an Update of the target, not a Create as in the attachment
        /// managers; the source is not checked.
        /// </summary>
        public async Task CopyContentAsync(PBSSOW source, PBSSOW target)
        {
            if (await CanEditAsync(EditAction.Update, target))
            {
                await repository.CopyContentAsync(source, target);
            }
        }

        public async Task UpdateAsync(PBSSOWContent content)
        {
            // The edit check needs the owning entity, not the content object, so it is resolved
            // from content.OwnerId first.
            var sow = await ResolvePBSSOWAsync(content.OwnerId);
            if (await CanEditAsync(EditAction.Update, sow))
            {
                await repository.UpdateAsync(content);
            }
        }

        /// <summary>
        /// Creation is not gated by CanEditAsync and always reaches the repository.
        /// </summary>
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

        /// <summary>
        /// Turns a lookup that yields default into PBSNotFoundException, so UpdateAsync never hands
        /// a missing statement of work to CanEditAsync.
        /// </summary>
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
