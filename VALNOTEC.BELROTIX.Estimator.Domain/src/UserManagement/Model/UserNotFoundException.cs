/*
 * Exception for a user id with no matching user. It requires the id and puts its value into the
 * message.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model {
    public sealed class UserNotFoundException : EstimatorException {
        public UserNotFoundException(EntityId id) {
            if(id == null) { throw new ArgumentNullException(nameof(id)); }

            this.Id = id;
        }

        public EntityId Id { get; private set; }

        protected override string GetMessage() {
            return string.Format("User '{0}' not found.", this.Id.Value.ToString());
        }
    }
}
