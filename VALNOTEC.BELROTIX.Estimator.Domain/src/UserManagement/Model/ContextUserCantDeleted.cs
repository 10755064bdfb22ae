/*
 * Three exceptions for refused user operations: deleting the account in use, disabling the current
 * user, and acting for a disabled user. Each one requires a non-null user, keeps it in its User
 * property for handlers, and returns a fixed message through the GetMessage override of
 * EstimatorException.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model {
    public sealed class ContextUserCantDeleted : EstimatorException {
        public ContextUserCantDeleted(User user) {
            if(user == null) { throw new ArgumentNullException(nameof(user)); }

            this.User = user;
        }

        public User User { get; private set; }

        protected override string GetMessage() {
            return "Unable to delete the account you are currently using.";
        }
    }

    public sealed class CurrentUserCantBeDisabledException : EstimatorException {
        public CurrentUserCantBeDisabledException(User user) {
            if(user == null) { throw new ArgumentNullException(nameof(user)); }

            this.User = user;
        }

        public User User { get; private set; }

        protected override string GetMessage() {
            return "Current user can't be disabled.";
        }
    }

    /// <summary>
    /// Thrown by User.Update(DateTime) when a login is recorded for a disabled account.
    /// </summary>
    public sealed class UserDisabledException : EstimatorException {
        public UserDisabledException(User user) {
            if(user == null) { throw new ArgumentNullException(nameof(user)); }

            this.User = user;
        }

        public User User { get; private set; }

        protected override string GetMessage() {
            return "User is disabled.";
        }
    }
}
