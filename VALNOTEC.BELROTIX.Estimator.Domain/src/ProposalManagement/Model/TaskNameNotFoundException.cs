/*
 * Reports a task name lookup that found nothing. For example, "Build" gives "Task 'Build' not
 * found."
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TaskNameNotFoundException : EstimatorException
    {
        public TaskNameNotFoundException(string name) : base(null)
        {
            // Only null is refused; an empty string is accepted.
            if (name == null) { throw new ArgumentNullException(nameof(name)); }

            Name = name;
        }

        public string Name { get; private set; }

        protected override string GetMessage()
        {
            return $"Task '{Name}' not found.";
        }
    }
}
