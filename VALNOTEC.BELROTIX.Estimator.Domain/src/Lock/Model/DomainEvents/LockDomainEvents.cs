/*
 * Turns entity locks into domain events announcing that a breakdown structure or a task was locked
 * or unlocked. The helper methods choose the event class from the lock root's aggregate type and
 * pass the root's source id along with the lock. Each event class stores that id and lock, and
 * every constructor rejects null for either one.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Security.Principal;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model.DomainEvents
{
    public static class LockDomainEventHelpers
    {
        public static DomainEvent GetLockEvent(EntityLock @lock)
        {
            // The event is chosen by the root's type, not by the entity that was locked, so a lock
            // on a child entity raises the event of its root.
            switch (@lock.Root.Type)
            {
                case Data.Lock.LockAggregateType.PBS:
                    return new ProposalBreakdownStructureLocked(@lock.Root.Source, @lock);
                case Data.Lock.LockAggregateType.Task:
                    return new TaskLocked(@lock.Root.Source, @lock);
                // Any other LockAggregateType value, for example Alias, has no event and throws
                // NotImplementedException, so callers must only pass PBS or Task roots here.
                default:
                    throw new NotImplementedException();
            }
        }

        public static DomainEvent GetUnlockEvent(EntityLock @lock)
        {
            // Mirrors GetLockEvent with the same two supported types, so the two switches must
            // gain new types together.
            switch (@lock.Root.Type)
            {
                case Data.Lock.LockAggregateType.PBS:
                    return new ProposalBreakdownStructureUnlocked(@lock.Root.Source, @lock);
                case Data.Lock.LockAggregateType.Task:
                    return new TaskUnlocked(@lock.Root.Source, @lock);
                default:
                    throw new NotImplementedException();
            }
        }
    }

    /// <summary>
    /// Announces that a breakdown structure was locked; PBS holds the root's source id and Lock the
    /// whole lock.
    /// </summary>
    public sealed class ProposalBreakdownStructureLocked : DomainEvent
    {
        public ProposalBreakdownStructureLocked(
            EntityId pbs,
            EntityLock @lock)
        {
            PBS = pbs ?? throw new ArgumentNullException(nameof(pbs));
            Lock = @lock ?? throw new ArgumentNullException(nameof(@lock));
        }

        public EntityId PBS { get; private set; }
        public EntityLock Lock { get; private set; }
    }

    public sealed class ProposalBreakdownStructureUnlocked : DomainEvent
    {
        public ProposalBreakdownStructureUnlocked(
            EntityId pbs,
            EntityLock @lock)
        {
            PBS = pbs ?? throw new ArgumentNullException(nameof(pbs));
            Lock = @lock ?? throw new ArgumentNullException(nameof(@lock));
        }

        public EntityId PBS { get; private set; }
        public EntityLock Lock { get; private set; }
    }

    /// <summary>
    /// Announces a task lock; Task holds the root's source id, so it can differ from the entity the
    /// lock was taken on.
    /// </summary>
    public sealed class TaskLocked : DomainEvent
    {
        public TaskLocked(
            EntityId task, 
            EntityLock @lock)
        {
            Task = task ?? throw new ArgumentNullException(nameof(task));
            Lock = @lock ?? throw new ArgumentNullException(nameof(@lock));
        }

        public EntityId Task { get; private set; }
        public EntityLock Lock { get; private set; }
    }

    public sealed class TaskUnlocked : DomainEvent
    {
        public TaskUnlocked(
            EntityId task,
            EntityLock @lock)
        {
            Task = task ?? throw new ArgumentNullException(nameof(task));
            Lock = @lock ?? throw new ArgumentNullException(nameof(@lock));
        }

        public EntityId Task { get; private set; }
        public EntityLock Lock { get; private set; }
    }
}
