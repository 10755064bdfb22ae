/*
 * Reports a duplicate task name by giving the base DuplicatedException the entity type "Task" and
 * the name's value through two overrides.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class DuplicatedTaskException : DuplicatedException
    {
        private StandardName name;

        public DuplicatedTaskException(StandardName name)
        {
            // A null name is rejected here because GetName reads name.Value with no further check.
            if (name == null) { throw new ArgumentNullException(nameof(name)); }

            this.name = name;
        }

        protected override string GetEntityType()
        {
            return "Task";
        }

        protected override string GetName()
        {
            return name.Value;
        }
    }
}
