/*
 * Duplicate error for a travel entry, identified by its standard name. It fills the entity-type
 * and name hooks of DuplicatedException.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class DuplicatedTravelException : DuplicatedException
    {
        private StandardName name;

        public DuplicatedTravelException(StandardName name) {
            if (name == null) {
                throw new ArgumentNullException(nameof(name));
            }

            this.name = name;
        }

        /// <summary>
        /// nameof yields the literal "Travel", so renaming the Travel type changes this text.
        /// </summary>
        protected override string GetEntityType() => nameof(Travel);
        /// <summary>
        /// The name is null-checked in the constructor, so dereferencing it here cannot fail on
        /// null.
        /// </summary>
        protected override string GetName() => this.name.Value;
    }
}
