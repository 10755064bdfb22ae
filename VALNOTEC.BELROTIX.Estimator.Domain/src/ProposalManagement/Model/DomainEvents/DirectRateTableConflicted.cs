/*
 * Domain event for a conflicted DirectRateTable. It also carries the table elements reported as
 * removed.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class DirectRateTableConflicted : DomainEvent
    {
        public DirectRateTableConflicted(DirectRateTable table, DirectRateTableElement[] removedElements)
        {
            Table = table;
            RemovedElements = removedElements;
        }

        public DirectRateTable Table { get; private set; }
        /// <summary>
        /// The array is kept as passed, not copied, so later changes made through the caller's
        /// array show here too.
        /// </summary>
        public DirectRateTableElement[] RemovedElements { get; private set; }
    }
}
