/*
 * Domain event for ResourceField items with conflicted values that were synced in a
 * ResourceFieldLibrary. It carries the library and those fields.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ResourceFieldsWithConflictedValueSynced : DomainEvent
    {
        public ResourceFieldsWithConflictedValueSynced(ResourceFieldLibrary library, IEnumerable<ResourceField> resourceFields)
        {
            Library = library;
            ResourceFields = resourceFields;
        }
        public ResourceFieldLibrary Library { get; private set; }
        /// <summary>
        /// The fields are kept as the IEnumerable passed in, without copying, so the caller's
        /// collection or query backs this property.
        /// </summary>
        public IEnumerable<ResourceField> ResourceFields { get; private set; }
    }
}
