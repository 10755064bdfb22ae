/*
 * Exception naming the id of a workflow step assignment that could not be found. The id is
 * required because the message reads its Value.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class WorkflowStepAssignmentNotFoundException : EstimatorException
    {
        public WorkflowStepAssignmentNotFoundException(EntityId id)
        {
            // A null id is refused here, because otherwise reading Id.Value inside GetMessage
            // would fail later.
            if (id == null)
            {
                throw new System.ArgumentNullException(nameof(id));
            }

            Id = id;
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage() => $"Workflow Step Assignment '{Id.Value}' not found";
    }
}
