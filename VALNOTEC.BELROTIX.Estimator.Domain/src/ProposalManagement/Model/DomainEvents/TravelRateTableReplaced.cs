/*
 * Domain event for a travel rate table replaced by another, carrying both the new table and the
 * previous one it replaced.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelRateTableReplaced : DomainEvent
    {
        public TravelRateTableReplaced(TravelRateTable table, TravelRateTable previous)
        {
            this.Table = table;
            this.Previous = previous;
        }

        public TravelRateTable Table { get; private set; }
        public TravelRateTable Previous { get; private set; }

    }
}
