/*
 * Domain event for replacing a resource that was marked conflicted. It keeps the alias and the
 * prior resource info, and both must be non-null.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceAliasIdentityConflictedResourceChanged : DomainEvent
    {
        public ResourceAliasIdentityConflictedResourceChanged(ResourceAlias alias, ResourceInfo previous) {
            this.Alias = alias ?? throw new ArgumentNullException(nameof(alias));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));

            // Checked after the null guards; a previous resource that is not conflicted throws
            // ArgumentException.
            if (!previous.Conflicted) {
                throw new ArgumentException(nameof(previous));
            }
        }

        public ResourceAlias Alias { get; }
        public ResourceInfo Previous { get; }
    }
}
