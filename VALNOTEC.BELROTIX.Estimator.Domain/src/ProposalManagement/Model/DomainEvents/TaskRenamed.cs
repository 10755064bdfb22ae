/*
 * Domain event for a renamed task, storing the name the task had before the rename.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TaskRenamed : DomainEvent
    {
        public TaskRenamed(Task task, StandardName previous)
        {
            this.Task = task;
            this.Previous = previous;
        }

        public Task Task { get; private set; }
        /// <summary>
        /// Name is read from the task each time rather than stored, so it shows the task's name at
        /// the moment of reading, which may differ from the name right after the rename.
        /// </summary>
        public StandardName Name { get { return this.Task.Name; } }
        public StandardName Previous { get; private set; }
    }
}
