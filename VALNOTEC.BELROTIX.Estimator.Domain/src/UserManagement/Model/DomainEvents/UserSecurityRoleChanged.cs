/*
 * Domain event recorded by User.Update(EntityId) only when the user's security role id actually
 * differs.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model.DomainEvents {
    public sealed class UserSecurityRoleChanged : DomainEvent {
        public UserSecurityRoleChanged(User user) {
            this.User = user;
        }

        public User User { get; private set; }
    }
}
