/*
 * Domain event for a deleted TravelRateTable. It holds the table reference passed to the
 * constructor, without validation.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class TravelRateTableDelete : DomainEvent
    {
        public TravelRateTableDelete(TravelRateTable table)
        {
            Table = table;
        }
        public TravelRateTable Table { get; private set; }
    }
}
