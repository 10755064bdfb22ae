/*
 * Base for task duration and period errors. It holds the offending task, or none when the check
 * was for a task not yet created, and takes its message from each subclass's GetReason.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public abstract class TaskDurationException : EstimatorException
    {
        public TaskDurationException() : base(null)
        {
        }

        public TaskDurationException(Task task) : base(null)
        {
            if (task == null) { throw new ArgumentNullException(nameof(task)); }

            Task = task;
        }

        public Task Task { get; private set; }

        /// <summary>
        /// True only through the parameterless constructor, since the other one rejects a null
        /// task.
        /// </summary>
        public bool IsNewTask => Task == null;

        /// <summary>
        /// Sealed, so subclasses supply only the reason text.
        /// </summary>
        protected sealed override string GetMessage()
        {
            return GetReason();
        }

        protected abstract string GetReason();
    }
}
