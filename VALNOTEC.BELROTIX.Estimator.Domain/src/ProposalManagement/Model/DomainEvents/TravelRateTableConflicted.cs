/*
 * Domain event for a travel rate table that became conflicted, carrying the table and the
 * destination elements that were removed from it.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelRateTableConflicted : DomainEvent
    {
        public TravelRateTableConflicted(TravelRateTable table, DestinationElement[] removedElements)
        {
            this.Table = table;
            this.RemovedElements = removedElements;
        }

        public TravelRateTable Table { get; private set; }
        public DestinationElement[] RemovedElements { get; private set; }
    }
}
