/*
 * Domain event recording a changed resource field on an alias. It keeps the field's previous
 * value, and both arguments must be non-null.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceAliasIdentityResourceFieldChanged : DomainEvent
    {
        public ResourceAliasIdentityResourceFieldChanged(ResourceAlias alias, ResourceFieldInfo previous) {
            this.Alias = alias ?? throw new ArgumentNullException(nameof(alias));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public ResourceAlias Alias { get; }
        public ResourceFieldInfo Previous { get; }
    }
}
