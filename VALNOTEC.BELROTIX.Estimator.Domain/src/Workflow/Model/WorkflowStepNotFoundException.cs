/*
 * Signals that no workflow step exists for the given id. The id stays available through Id, its
 * raw Value appears in the message, and a null id throws.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class WorkflowStepNotFoundException : EstimatorException
    {
        public WorkflowStepNotFoundException(EntityId id)
        {
            if (id == null) throw new ArgumentNullException(nameof(id));
            this.Id = id;
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage() =>
            $"Workflow Step '{this.Id.Value}' not found";
    }
}
