/*
 * Domain event recorded by User.Rename. It carries the renamed user and the name it had before, so
 * handlers can compare the old name with the new one.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model.DomainEvents {
    public sealed class UserRenamed : DomainEvent {
        public UserRenamed(User user, StandardName previous) {
            this.User = user;
            this.Previous = previous;
        }

        public User User { get; private set; }

        public StandardName Previous { get; private set; }
    }
}
