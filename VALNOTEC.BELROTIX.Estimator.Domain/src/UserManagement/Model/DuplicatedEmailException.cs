/*
 * Duplicate error raised when a user's email address is already in use. It reports the entity type
 * "User" and uses the address text as the duplicated name.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model {
    public sealed class DuplicatedEmailException : DuplicatedException {

        private EmailAddress email;

        public DuplicatedEmailException(EmailAddress email) {
            if(email == null) { throw new ArgumentNullException(nameof(email)); }

            this.email = email;
        }

        protected override string GetEntityType() {
            return "User";
        }

        protected override string GetName() {
            return this.email.Value;
        }
    }
}
