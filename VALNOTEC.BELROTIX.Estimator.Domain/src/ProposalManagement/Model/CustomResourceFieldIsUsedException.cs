/*
 * Exception raised when a custom resource field definition is still in use. It keeps the
 * definition and builds its message from the definition's name, giving text such as "Cost Code is
 * used".
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class CustomResourceFieldIsUsedException : EstimatorException
    {
        public CustomResourceFieldIsUsedException(LocalResourceCustomField definition)
        {
            // Null is refused here because GetMessage later reads Definition.Name.Value without
            // its own check.
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            this.Definition = definition;
        }

        public LocalResourceCustomField Definition { get; private set; }

        protected override string GetMessage() => $"{this.Definition.Name.Value} is used";
    }
}
