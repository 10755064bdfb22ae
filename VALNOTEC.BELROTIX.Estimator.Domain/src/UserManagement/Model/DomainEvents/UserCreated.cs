/*
 * Domain event that carries the user just built by the User.Factory create methods.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model.DomainEvents {
    public sealed class UserCreated : DomainEvent {
        public UserCreated(User user) {
            this.User = user;
        }

        public User User { get; private set; }
    }
}
