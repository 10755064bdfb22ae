using System;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// A step override is judged by the locks on the element it overrides the step for.
    /// </summary>
    public abstract class WorkflowStepOverrideLockEditStrategy : LockEditStrategy<WorkflowStepOverride>
    {
        protected WorkflowStepOverrideLockEditStrategy(IServiceProvider provider) : base(provider)
        {
        }

        protected override EntityId[] GetLockSearchParameters(params WorkflowStepOverride[] aggregates)
        {
            return aggregates.Select(a => a.Source).ToArray();
        }

        protected override EntityId GetLockInfoFor(WorkflowStepOverride aggregate)
        {
            return aggregate.Source;
        }

        protected override bool CanEditEntityCore(WorkflowStepOverride aggregate, ILockInfo @lock)
        {
            return IsFreeOrOwnLock(@lock);
        }
    }

    /// <summary>
    /// Overrides of a breakdown structure step, checked against the structure's locks.
    /// </summary>
    public sealed class WorkflowStepPBSOverrideLockEditStrategy : WorkflowStepOverrideLockEditStrategy
    {
        public WorkflowStepPBSOverrideLockEditStrategy(IServiceProvider provider) : base(provider)
        {
        }

        protected override LockAggregateType GetLockSearchType()
        {
            return LockAggregateType.PBS;
        }
    }

    /// <summary>
    /// Overrides of a task step, checked against the task's locks.
    /// </summary>
    public sealed class WorkflowStepTaskOverrideLockEditStrategy : WorkflowStepOverrideLockEditStrategy
    {
        public WorkflowStepTaskOverrideLockEditStrategy(IServiceProvider provider) : base(provider)
        {
        }

        protected override LockAggregateType GetLockSearchType()
        {
            return LockAggregateType.Task;
        }
    }
}
