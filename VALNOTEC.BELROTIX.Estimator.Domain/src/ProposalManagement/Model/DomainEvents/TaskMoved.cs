/*
 * Domain event for a task moved between PBS nodes, recording the task with the identifiers of the
 * target PBS and the PBS it left.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskMoved : DomainEvent
    {
        /// <summary>
        /// Arguments come target first, then previous; both are EntityId, so swapping them at a
        /// call site still compiles.
        /// </summary>
        public TaskMoved(Task task, EntityId targetPBS, EntityId previousPBS)
        {
            this.Task = task;
            this.TargetPBS = targetPBS;
            this.PreviousPBS = previousPBS;
        }

        public Task Task { get; private set; }
        public EntityId TargetPBS { get; private set; }
        public EntityId PreviousPBS { get; private set; }
    }
}
