/*
 * Domain event for a created LocalResourceCustomField. It exposes the field under the name
 * Resource and stores the reference without validation.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class LocalResourceCustomFieldCreated : DomainEvent
    {
        public LocalResourceCustomFieldCreated(LocalResourceCustomField resource)
        {
            Resource = resource;
        }
        public LocalResourceCustomField Resource { get; private set; }
    }
}
