/*
 * Domain event recording a resource field removed from an alias. It keeps the removed value, and
 * both arguments must be non-null.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceAliasIdentityResourceFieldRemoved : DomainEvent
    {
        public ResourceAliasIdentityResourceFieldRemoved(ResourceAlias alias, ResourceFieldInfo previous) {
            this.Alias = alias ?? throw new ArgumentNullException(nameof(alias));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public ResourceAlias Alias { get; }
        public ResourceFieldInfo Previous { get; }
    }
}
