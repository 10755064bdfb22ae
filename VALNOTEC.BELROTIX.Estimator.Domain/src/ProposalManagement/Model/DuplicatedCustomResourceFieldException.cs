/*
 * Duplicate-name exception for custom resource fields. It passes a fixed entity type label and the
 * clashing name to the DuplicatedException base through the two overrides that base declares.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class DuplicatedCustomResourceFieldException : DuplicatedException
    {
        private LocalResourceCustomFieldName name;

        public DuplicatedCustomResourceFieldException(LocalResourceCustomFieldName name)
        {
            // The guard keeps GetName from dereferencing a null name later.
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            this.name = name;
        }

        protected override string GetEntityType() => "Custom Resource Field";

        protected override string GetName() => this.name.Value;
    }
}
