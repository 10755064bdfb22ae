/*
 * Domain event for a reordered LocalResourceCustomField. It carries only the definition reference,
 * with no position data, and stores it without checks.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CustomResourceFieldDefinitionReordered : DomainEvent
    {
        public CustomResourceFieldDefinitionReordered(LocalResourceCustomField definition)
        {
            Definition = definition;
        }
        public LocalResourceCustomField Definition { get; private set; }
    }
}
