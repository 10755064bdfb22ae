/*
 * Domain event for a created TravelRateTable. It stores the table reference unchecked behind a
 * private setter.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelRateTableCreated : DomainEvent
    {
        public TravelRateTableCreated(TravelRateTable table)
        {
            Table = table;
        }
        public TravelRateTable Table { get; private set; }
    }
}
