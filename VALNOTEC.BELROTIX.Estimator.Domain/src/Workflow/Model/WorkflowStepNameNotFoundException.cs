/*
 * Signals that no workflow step has the given name. It keeps the name in Name, embeds its raw
 * Value in the message, and throws at construction on a null name.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class WorkflowStepNameNotFoundException : EstimatorException
    {
        public WorkflowStepNameNotFoundException(StandardName name)
        {
            if (name is null) throw new ArgumentNullException(nameof(name));
            this.Name = name;
        }

        public StandardName Name { get; private set; }

        protected override string GetMessage() =>
            $"Workflow Step '{this.Name.Value}' not found";
    }
}
