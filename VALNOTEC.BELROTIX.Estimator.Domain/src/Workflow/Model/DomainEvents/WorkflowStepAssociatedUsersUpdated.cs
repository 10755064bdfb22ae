/*
 * Domain event for a change to a workflow step's associated users, holding the step and the
 * earlier associated users as given.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents
{
    public sealed class WorkflowStepAssociatedUsersUpdated : DomainEvent
    {
        public WorkflowStepAssociatedUsersUpdated(WorkflowStep workflowStep, IEnumerable<AssociatedUser> previous)
        {
            this.WorkflowStep = workflowStep;
            // The sequence is kept by reference, not copied, so it reflects whatever the passed
            // enumerable yields when read.
            Previous = previous;
        }

        public WorkflowStep WorkflowStep { get; }
        public IEnumerable<AssociatedUser> Previous { get; }
    }
}
