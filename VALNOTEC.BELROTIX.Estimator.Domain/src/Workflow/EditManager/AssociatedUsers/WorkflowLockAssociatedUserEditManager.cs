/*
 * Wraps a lock repository so that writes to entity locks go through the workflow associated-user
 * edit checks of the base class, while every read is forwarded unchanged to the wrapped
 * repository. Single creates and deletes ask CanEditAsync first and quietly skip the repository
 * call when it returns false. Batch updates go through BeginEditAsync, persist only the locks that
 * passed, and then hand the rejected ones to RecordFailed.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class WorkflowLockAssociatedUserEditManager : WorkflowAssociatedUserEditManager<EntityLock>, ILockRepository
    {
        /// <summary>
        /// The wrapped store; the constructor refuses null, so every forwarded call has a target.
        /// </summary>
        private ILockRepository repository;

        public WorkflowLockAssociatedUserEditManager(IServiceProvider provider, ILockRepository repository) : base(provider)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        public async Task CreateAsync(EntityLock @lock)
        {
            // A denied create neither throws here nor reaches the repository; the caller just gets
            // a completed task.
            if (await CanEditAsync(EditAction.Create, @lock))
            {
                await repository.CreateAsync(@lock);
            }
        }

        public async Task DeleteAsync(EntityLock @lock)
        {
            // Deletes are checked the same way as creates, with EditAction.Delete.
            if (await CanEditAsync(EditAction.Delete, @lock))
            {
                await repository.DeleteAsync(@lock);
            }
        }

        public async Task UpdateAsync(IEnumerable<EntityLock> @lock)
        {
            // ToArray enumerates the input once before the checks, and a null sequence throws
            // here. With three locks of which one is denied, two reach the repository and one is
            // recorded as failed.
            var editResult = await BeginEditAsync(EditAction.Update, @lock.ToArray());

            await repository.UpdateAsync(editResult.GetSucceeded<EntityLock>());

            // Failures are recorded only after the repository update returns, so an exception from
            // UpdateAsync leaves them unrecorded.
            RecordFailed(editResult.GetFailed<WorkflowAssociatedUserBeginEditResult>().ToArray());
        }

        /// <summary>
        /// Reads are not gated by any edit check and pass straight through.
        /// </summary>
        public async Task<IEnumerable<EntityLock>> FindByProposalAsync(EntityId proposal)
        {
            return await repository.FindByProposalAsync(proposal);
        }

        public async Task<EntityLock> FindByRootAsync(EntityId source, LockAggregateType type)
        {
            return await repository.FindByRootAsync(source, type);
        }

        public async Task<IEnumerable<EntityLock>> FindByRootAsync(LockAggregateType type, params EntityId[] roots)
        {
            return await repository.FindByRootAsync(type, roots);
        }

        public async Task<IEnumerable<EntityLock>> FindByUserAsync(User user)
        {
            return await repository.FindByUserAsync(user);
        }

        public async Task<LockInfoCollection> ResolveLockInfoCollectionAsync(params AggregateRoot[] aggregates)
        {
            return await repository.ResolveLockInfoCollectionAsync(aggregates);
        }

        public async Task<LockInfoCollection> ResolveLockInfoCollectionAsync(LockAggregateType type, params EntityId[] ids)
        {
            return await repository.ResolveLockInfoCollectionAsync(type, ids);
        }
    }
}
