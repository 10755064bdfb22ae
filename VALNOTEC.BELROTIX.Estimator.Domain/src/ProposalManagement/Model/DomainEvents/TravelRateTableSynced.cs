/*
 * Domain event raised when a travel rate table is synced, carrying only the table in a
 * constructor-set property.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelRateTableSynced : DomainEvent
    {
        public TravelRateTableSynced(TravelRateTable table)
        {
            this.Table = table;
        }

        public TravelRateTable Table { get; private set; }
    }
}
