/*
 * Domain event for a value removed from a custom local resource field. It carries the
 * LocalResourceCustomField definition and the removed LocalResourceCustomFieldValue, both stored
 * as given.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CustomLocalResourceFieldValueRemoved : DomainEvent
    {
        public CustomLocalResourceFieldValueRemoved(LocalResourceCustomField definition, LocalResourceCustomFieldValue value)
        {
            Definition = definition;
            Value = value;
        }
        public LocalResourceCustomField Definition { get; private set; }
        public LocalResourceCustomFieldValue Value { get; private set; }
    }
}
