/*
 * Domain event for a LocalResourceCustomField whose position changed. It stores the definition and
 * the position held before the change.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class CustomResourceFieldPositionUpdated : DomainEvent
    {
        public CustomResourceFieldPositionUpdated(LocalResourceCustomField definition, byte previousPosition)
        {
            Definition = definition;
            PreviousPosition = previousPosition;
        }
        public LocalResourceCustomField Definition { get; private set; }
        /// <summary>
        /// The type is byte, so a recorded previous position can only be 0 to 255.
        /// </summary>
        public byte PreviousPosition { get; private set; }
    }
}
