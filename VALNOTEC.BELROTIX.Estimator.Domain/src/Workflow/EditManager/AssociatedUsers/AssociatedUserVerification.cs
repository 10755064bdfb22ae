/*
 * Pairs an aggregate root and a user id with a flag saying whether that user is associated with
 * it. All three values are fixed at construction and read-only afterwards.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.EditManager.AssociatedUsers
{
    public sealed class AssociatedUserVerification
    {
        public AssociatedUserVerification(AggregateRoot target, EntityId user, bool associated)
        {
            // Target and User are rejected when null, so readers never see null there;
            // IsAssociated may hold either value.
            Target = target ?? throw new ArgumentNullException(nameof(target));
            User = user ?? throw new ArgumentNullException(nameof(user));
            IsAssociated = associated;
        }

        public AggregateRoot Target { get; }
        public EntityId User { get; }
        public bool IsAssociated { get; }
    }
}
