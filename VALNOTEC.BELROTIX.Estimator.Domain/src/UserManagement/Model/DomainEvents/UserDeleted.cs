/*
 * Domain event that User.Delete records on the user being removed, after any delete callback has
 * run.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model.DomainEvents {
    public sealed class UserDeleted : DomainEvent {
        public UserDeleted(User user) {
            this.User = user;
        }

        public User User { get; private set; }
    }
}
