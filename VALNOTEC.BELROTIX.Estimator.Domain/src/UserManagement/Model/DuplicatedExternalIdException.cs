/*
 * Duplicate error raised when a user's external id is already in use. It reports the entity type
 * "User" and uses the id's text as the duplicated name that the DuplicatedException base shows.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model {
    public sealed class DuplicatedExternalIdException : DuplicatedException {

        private UserExternalId externalId;

        public DuplicatedExternalIdException(UserExternalId externalId) {
            if(externalId == null) { throw new ArgumentNullException(nameof(externalId)); }

            this.externalId = externalId;
        }

        protected override string GetEntityType() {
            return "User";
        }

        protected override string GetName() {
            return this.externalId.Value;
        }
    }
}
