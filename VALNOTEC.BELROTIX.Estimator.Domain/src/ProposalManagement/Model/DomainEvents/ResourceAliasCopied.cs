/*
 * Domain event pairing the source resource alias with the target alias created by copying it;
 * neither is null-checked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceAliasCopied : DomainEvent
    {
        public ResourceAliasCopied(ResourceAlias source, ResourceAlias target) {
            this.Source = source;
            this.Target = target;
        }

        public ResourceAlias Source { get; private set; }
        public ResourceAlias Target { get; private set; }
    }
}
