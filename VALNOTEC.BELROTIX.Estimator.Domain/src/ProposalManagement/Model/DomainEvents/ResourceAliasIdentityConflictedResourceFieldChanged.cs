/*
 * Domain event for changing a resource field whose previous value was marked conflicted. The alias
 * and the previous field info must be non-null.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceAliasIdentityConflictedResourceFieldChanged : DomainEvent
    {
        public ResourceAliasIdentityConflictedResourceFieldChanged(ResourceAlias alias, ResourceFieldInfo previous) {
            this.Alias = alias ?? throw new ArgumentNullException(nameof(alias));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));

            // Checked after the null guards; a previous field that is not conflicted throws
            // ArgumentException.
            if (!previous.Conflicted) {
                throw new ArgumentException(nameof(previous));
            }
        }

        public ResourceAlias Alias { get; }
        public ResourceFieldInfo Previous { get; }
    }
}
