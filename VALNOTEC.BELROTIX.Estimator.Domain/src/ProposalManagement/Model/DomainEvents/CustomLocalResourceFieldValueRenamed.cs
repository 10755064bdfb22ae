/*
 * Domain event for a renamed custom local resource field value. It holds the definition and the
 * value object, but no separate previous name.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CustomLocalResourceFieldValueRenamed : DomainEvent
    {
        public CustomLocalResourceFieldValueRenamed(LocalResourceCustomField definition, LocalResourceCustomFieldValue value)
        {
            Definition = definition;
            Value = value;
        }
        public LocalResourceCustomField Definition { get; private set; }
        public LocalResourceCustomFieldValue Value { get; private set; }
    }
}
