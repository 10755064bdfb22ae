/*
 * Domain event carrying a newly created resource alias, stored without a null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceAliasCreated : DomainEvent
    {
        public ResourceAliasCreated(ResourceAlias alias) {
            this.Alias = alias;
        }

        public ResourceAlias Alias { get; private set; }
    }
}
