/*
 * Duplicate error for a travel expense definition, identified by id rather than name. It fills the
 * entity-type and name hooks of DuplicatedException.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class DuplicatedTravelExpenseException : DuplicatedException
    {
        private EntityId id;

        public DuplicatedTravelExpenseException(EntityId id) {
            if (id == null) {
                throw new ArgumentNullException(nameof(id));
            }

            this.id = id;
        }

        protected override string GetEntityType() => "Travel Expense Definition";
        /// <summary>
        /// Interpolation uses EntityId's ToString, so the text shown depends on how that type
        /// formats itself.
        /// </summary>
        protected override string GetName() => $"{this.id}";
    }
}
