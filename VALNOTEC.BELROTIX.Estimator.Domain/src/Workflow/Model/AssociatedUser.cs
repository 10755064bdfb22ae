/*
 * Wraps a user's entity id as a value object, so that instances are told apart by that id and
 * callers can detect a user listed twice.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model
{
    using System.Collections.Generic;
    using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    public sealed class AssociatedUser : ValueObject<AssociatedUser>
    {
        private readonly EntityId user;

        public AssociatedUser(EntityId user) => this.user = user;

        public EntityId User => this.user;

        /// <summary>
        /// The id is the only attribute yielded, so two AssociatedUser instances carrying the same
        /// id have identical attributes.
        /// </summary>
        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            yield return this.user;
        }
    }

}
