/*
 * Raised when an aggregate cannot be edited because the user is not associated with the current
 * workflow step.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.Domain.EditManager;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class WorkflowAssociatedUserReadOnlyEntityException : EditException
    {
        public WorkflowAssociatedUserReadOnlyEntityException(AggregateRoot target)
        {
            // A null target would break Id, which reads straight through Target.
            Target = target ?? throw new ArgumentNullException(nameof(target));
        }

        public AggregateRoot Target { get; }

        public override EntityId Id => Target.Id;

        protected override string GetMessage()
        {
            // Fixed user-facing text; it does not name the aggregate or step.
            return "Sorry, you must be associated with the current Workflow step to perform that action.";
        }
    }
}
