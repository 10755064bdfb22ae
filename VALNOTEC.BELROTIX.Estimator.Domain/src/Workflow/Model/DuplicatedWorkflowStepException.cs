/*
 * Signals that a workflow step name is already taken. It hands the DuplicatedException base a
 * fixed entity label and the step's name through the two overrides.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    public sealed class DuplicatedWorkflowStepException : DuplicatedException
    {
        #region Constructors

        private readonly StandardName name;

        public DuplicatedWorkflowStepException(StandardName name)
        {
            // Rejecting null here means GetName can call ToString on the stored name without its
            // own null check.
            if (name is null) throw new ArgumentNullException(nameof(name));

            this.name = name;
        }

        #endregion

        #region Methods

        protected override string GetEntityType() => "Workflow Step";
        protected override string GetName() => this.name.ToString();

        #endregion
    }
}
