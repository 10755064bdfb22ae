/*
 * Domain event recording a resource field added to an alias. It carries the new field value, and a
 * null alias or a null value throws.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceAliasIdentityResourceFieldAdded : DomainEvent
    {
        public ResourceAliasIdentityResourceFieldAdded(ResourceAlias alias, ResourceFieldInfo value) {
            this.Alias = alias ?? throw new ArgumentNullException(nameof(alias));
            this.Value = value ?? throw new ArgumentNullException(nameof(value));
        }

        public ResourceAlias Alias { get; }
        public ResourceFieldInfo Value { get; }
    }
}
