/*
 * Domain event for an updated task step override, holding the override and, optionally, the
 * associated users it had before.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
    public sealed class WorkflowStepTaskOverrideUpdated : DomainEvent
    {
        public WorkflowStepTaskOverrideUpdated(WorkflowStepOverride stepOverride, IEnumerable<AssociatedUser> previous = null)
        {
            StepOverride = stepOverride;
            // Previous defaults to null when omitted, and the sequence is stored by reference
            // without copying.
            Previous = previous;
        }

        public WorkflowStepOverride StepOverride { get; }
        public IEnumerable<AssociatedUser> Previous { get; }
    }
}
