/*
 * Domain event recording that a resource alias's indirect pool changed. It keeps the previous pool
 * info, and a null alias or a null previous value throws.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceAliasIdentityIndirectPoolChanged : DomainEvent
    {
        public ResourceAliasIdentityIndirectPoolChanged(
            ResourceAlias alias,
            IndirectPoolInfo previous
        ) {
            this.Alias = alias ?? throw new ArgumentNullException(nameof(alias));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public ResourceAlias Alias { get; }
        public IndirectPoolInfo Previous { get; }
    }
}
