/*
 * Domain event for a deleted LocalResourceCustomField. The definition reference is stored as
 * given, behind a private setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CustomResourceFieldDeleted : DomainEvent
    {
        public CustomResourceFieldDeleted(LocalResourceCustomField definition)
        {
            Definition = definition;
        }
        public LocalResourceCustomField Definition { get; private set; }
    }
}
