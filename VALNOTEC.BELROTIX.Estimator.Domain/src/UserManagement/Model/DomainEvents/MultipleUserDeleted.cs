/*
 * Domain event raised for a batch deletion; the MultipleDeletedEvent base holds the array of
 * deleted users.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model.DomainEvents {
    public sealed class MultipleUserDeleted : MultipleDeletedEvent<User> {
        public MultipleUserDeleted(User[] deletedItems) : base(deletedItems) {
        }
    }
}
