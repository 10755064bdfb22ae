/*
 * Signals a duplicate PBS element. The constructor rejects a null name, and the two overrides hand
 * the base exception the entity type "PBS" and the name's text.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class DuplicatedPBSException : DuplicatedException
    {
        private ElementName name;

        public DuplicatedPBSException(ElementName name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            this.name = name;
        }

        protected override string GetEntityType() => "PBS";

        protected override string GetName() => name.Value;
    }
}
