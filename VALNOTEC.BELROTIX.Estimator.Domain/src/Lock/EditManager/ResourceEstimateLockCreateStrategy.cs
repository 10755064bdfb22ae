using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Transactions;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Services;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager {
    /// <summary>
    /// Strategy for creating or deleting a resource estimate. Note that because only one resource estimate should ever exist for a given project and earned value period, a single user will be able to lock the resource estimate without checking user locking status
    /// </summary>
    public sealed class ResourceEstimateLockCreateStrategy : LockEditStrategy<ResourceEstimate> {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="provider">A service provider to be used to obtain services for committing to database via a repository pattern
        /// </param>
        public ResourceEstimateLockCreateStrategy(IServiceProvider provider) : base(provider) {}

        /// <summary>
        /// Create and delete check locks on the parent task rather than on the estimate, because a
        /// new estimate has no lock of its own yet.
        /// </summary>
        protected override LockAggregateType GetLockSearchType() {
            return LockAggregateType.Task;
        }
        /// <summary>
        /// Yields one task id per estimate, in the same order; duplicates are kept when several
        /// estimates share a task.
        /// </summary>
        protected override EntityId[] GetLockSearchParameters(params ResourceEstimate[] aggregates) {
            return aggregates.Select(a=>a.Task).ToArray();
        }

        /// <summary>
        /// The task id is the key a lock is recorded under for these operations, matching the
        /// search type above.
        /// </summary>
        protected override EntityId GetLockInfoFor(ResourceEstimate aggregate) {
            return aggregate.Task;
        }

        /// <summary>
        /// Any lock on the task blocks the change, even one held by the current user; only a task
        /// with no lock at all allows it.
        /// </summary>
        protected override bool CanEditEntityCore(ResourceEstimate aggregate, ILockInfo @lock) {
            // simply return true if resource estimate doesn't have a lock.  for this case, a single user will be able to lock it without checking the lock creation date
            return (@lock == null);
        }
    }
}
