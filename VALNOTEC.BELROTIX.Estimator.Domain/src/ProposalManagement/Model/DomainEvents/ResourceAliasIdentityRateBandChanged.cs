/*
 * Domain event recording that an alias's rate band changed. It keeps the previous band, and a null
 * alias or a null previous value throws.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceAliasIdentityRateBandChanged : DomainEvent
    {
        public ResourceAliasIdentityRateBandChanged(ResourceAlias alias, RateBandInfo previous) {
            this.Alias = alias ?? throw new ArgumentNullException(nameof(alias));
            this.Previous = previous ?? throw new ArgumentNullException(nameof(previous));
        }

        public ResourceAlias Alias { get; }
        public RateBandInfo Previous { get; }
    }
}
