/*
 * Domain event carrying a resource alias brought in by an import, stored without a null check.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceAliasImported : DomainEvent
    {
        public ResourceAliasImported(ResourceAlias alias) {
            this.Alias = alias;
        }

        public ResourceAlias Alias { get; private set; }
    }
}
