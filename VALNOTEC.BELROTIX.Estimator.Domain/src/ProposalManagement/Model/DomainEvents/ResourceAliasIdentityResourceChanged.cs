/*
 * Domain event recording that an alias's resource changed. It keeps the previous resource info,
 * and a null alias or a null previous value throws.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceAliasIdentityResourceChanged : DomainEvent
    {
        public ResourceAliasIdentityResourceChanged(ResourceAlias alias, ResourceInfo previous) {
            this.Alias = alias ?? throw new ArgumentNullException(nameof(alias));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public ResourceAlias Alias { get; }
        public ResourceInfo Previous { get; }
    }
}
