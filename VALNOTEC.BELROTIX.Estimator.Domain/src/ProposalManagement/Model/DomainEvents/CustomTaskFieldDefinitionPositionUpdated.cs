/*
 * Domain event for a custom task field definition whose position changed, pairing the definition
 * with the position it held before the change.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CustomTaskFieldDefinitionPositionUpdated : DomainEvent
    {
        public CustomTaskFieldDefinitionPositionUpdated(TaskCustomFieldDefinition definition, byte previousPosition)
        {
            this.Definition = definition;
            this.PreviousPosition = previousPosition;
        }

        public TaskCustomFieldDefinition Definition { get; private set; }
        /// <summary>
        /// Stored as a byte, so the recorded position can only range from 0 to 255.
        /// </summary>
        public byte PreviousPosition { get; private set; }
    }
}
