using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    /// <summary>
    /// A breakdown structure element is edited under its own lock; the user holding it may edit.
    /// </summary>
    public sealed class PBSLockEditStrategy : StandardAggregateLockEditStrategy<ProposalBreakdownStructure>
    {
        public PBSLockEditStrategy(IServiceProvider provider) : base(provider)
        {
        }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.PBS;
    }

    /// <summary>
    /// A task is edited under its own lock; the user holding it may edit.
    /// </summary>
    public sealed class TaskLockEditStrategy : StandardAggregateLockEditStrategy<ProposalManagement.Model.Task>
    {
        public TaskLockEditStrategy(IServiceProvider provider) : base(provider)
        {
        }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.Task;
    }

    /// <summary>
    /// Content owned by another aggregate (BOE, SOW and their attachments) is edited under the
    /// owner's lock; the user holding it may edit.
    /// </summary>
    public abstract class OwnerLockEditStrategy<TAggregate> : LockEditStrategy<TAggregate>
        where TAggregate : AggregateRoot
    {
        protected OwnerLockEditStrategy(IServiceProvider provider) : base(provider)
        {
        }

        protected abstract EntityId GetOwner(TAggregate aggregate);

        protected override EntityId[] GetLockSearchParameters(params TAggregate[] aggregates)
        {
            return aggregates.Select(GetOwner).ToArray();
        }

        protected override EntityId GetLockInfoFor(TAggregate aggregate)
        {
            return GetOwner(aggregate);
        }

        protected override bool CanEditEntityCore(TAggregate aggregate, ILockInfo @lock)
        {
            return IsFreeOrOwnLock(@lock);
        }
    }

    public sealed class PBSBOELockEditStrategy : OwnerLockEditStrategy<PBSBOE>
    {
        public PBSBOELockEditStrategy(IServiceProvider provider) : base(provider) { }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.PBS;

        protected override EntityId GetOwner(PBSBOE aggregate) => aggregate.PBS;
    }

    public sealed class PBSSOWLockEditStrategy : OwnerLockEditStrategy<PBSSOW>
    {
        public PBSSOWLockEditStrategy(IServiceProvider provider) : base(provider) { }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.PBS;

        protected override EntityId GetOwner(PBSSOW aggregate) => aggregate.PBS;
    }

    public sealed class PBSBOEAttachmentLockEditStrategy : OwnerLockEditStrategy<PBSBOEAttachment>
    {
        public PBSBOEAttachmentLockEditStrategy(IServiceProvider provider) : base(provider) { }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.PBS;

        protected override EntityId GetOwner(PBSBOEAttachment aggregate) => aggregate.ProposalBreakdownStructure;
    }

    public sealed class PBSSOWAttachmentLockEditStrategy : OwnerLockEditStrategy<PBSSOWAttachment>
    {
        public PBSSOWAttachmentLockEditStrategy(IServiceProvider provider) : base(provider) { }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.PBS;

        protected override EntityId GetOwner(PBSSOWAttachment aggregate) => aggregate.ProposalBreakdownStructure;
    }

    public sealed class TaskBOELockEditStrategy : OwnerLockEditStrategy<TaskBOE>
    {
        public TaskBOELockEditStrategy(IServiceProvider provider) : base(provider) { }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.Task;

        protected override EntityId GetOwner(TaskBOE aggregate) => aggregate.Task;
    }

    public sealed class TaskSOWLockEditStrategy : OwnerLockEditStrategy<TaskSOW>
    {
        public TaskSOWLockEditStrategy(IServiceProvider provider) : base(provider) { }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.Task;

        protected override EntityId GetOwner(TaskSOW aggregate) => aggregate.Task;
    }

    public sealed class TaskBOEAttachmentLockEditStrategy : OwnerLockEditStrategy<TaskBOEAttachment>
    {
        public TaskBOEAttachmentLockEditStrategy(IServiceProvider provider) : base(provider) { }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.Task;

        protected override EntityId GetOwner(TaskBOEAttachment aggregate) => aggregate.Task;
    }

    public sealed class TaskSOWAttachmentLockEditStrategy : OwnerLockEditStrategy<TaskSOWAttachment>
    {
        public TaskSOWAttachmentLockEditStrategy(IServiceProvider provider) : base(provider) { }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.Task;

        protected override EntityId GetOwner(TaskSOWAttachment aggregate) => aggregate.Task;
    }

    /// <summary>
    /// A trip is created only under an element no one has locked, as an alias is.
    /// </summary>
    public sealed class TripLockCreateStrategy : LockEditStrategy<Travel>
    {
        public TripLockCreateStrategy(IServiceProvider provider) : base(provider) { }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.PBS;

        protected override EntityId[] GetLockSearchParameters(params Travel[] aggregates)
        {
            return aggregates.Select(a => a.ProposalBreakdownStructure).ToArray();
        }

        protected override EntityId GetLockInfoFor(Travel aggregate) => aggregate.ProposalBreakdownStructure;

        protected override bool CanEditEntityCore(Travel aggregate, ILockInfo @lock) => @lock == null;
    }

    /// <summary>
    /// An existing trip is edited under its own lock.
    /// </summary>
    public sealed class TripLockEditStrategy : StandardAggregateLockEditStrategy<Travel>
    {
        public TripLockEditStrategy(IServiceProvider provider) : base(provider) { }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.Trip;
    }

    /// <summary>
    /// A travel estimate is created or deleted only under a task no one has locked, as a resource
    /// estimate is.
    /// </summary>
    public sealed class TravelEstimateLockCreateStrategy : LockEditStrategy<TravelEstimate>
    {
        public TravelEstimateLockCreateStrategy(IServiceProvider provider) : base(provider) { }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.Task;

        protected override EntityId[] GetLockSearchParameters(params TravelEstimate[] aggregates)
        {
            return aggregates.Select(a => a.Task).ToArray();
        }

        protected override EntityId GetLockInfoFor(TravelEstimate aggregate) => aggregate.Task;

        protected override bool CanEditEntityCore(TravelEstimate aggregate, ILockInfo @lock) => @lock == null;
    }

    /// <summary>
    /// An existing travel estimate is edited under its own lock.
    /// </summary>
    public sealed class TravelEstimateLockEditStrategy : StandardAggregateLockEditStrategy<TravelEstimate>
    {
        public TravelEstimateLockEditStrategy(IServiceProvider provider) : base(provider) { }

        protected override LockAggregateType GetLockSearchType() => LockAggregateType.TravelEstimate;
    }
}
